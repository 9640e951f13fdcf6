/*
 * A slot map turns slot numbers along one axis into axis positions. It uses an origin, a pitch, a
 * direction sign and optional per-slot offsets, and it checks slot numbers against a count that
 * may be unbounded. The axis reference is stored as text, and a catalog collects maps for
 * serialization.
 */
using BRAVANIA.Core.Resources;
using System.Text.Json.Serialization;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 点位图定义（Track × Axis 的"一批槽位"）。
/// </summary>
public sealed class SlotMapDefinition
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    /// <summary>槽位驱动轴的设备资源引用，序列化友好文本形态。</summary>
    public string AxisRefText { get; set; } = string.Empty;

    /// <summary>槽位驱动轴的名称（兼容旧数据）。</summary>
    public string AxisName { get; set; } = string.Empty;
    public double Origin { get; set; }              // 槽位原点的轴位置
    public int Count { get; set; }                  // 槽位数量（<=0 视为无界）
    public double Pitch { get; set; } = 1;          // mm/槽
    /// <summary>
    /// Any value of zero or more counts as +1, and any negative value counts as -1.
    /// </summary>
    public int Direction { get; set; } = 1;         // ±1，槽位1相对原点的方向
    public int IndexBase { get; set; } = 1;         // 槽号起始（常为1）
    public double VelocityMmPerSec { get; set; } = 10.0;      // mm/s
    public double AccelerationMmPerSec2 { get; set; } = 0.01;  // mm/s²
    public double DecelerationMmPerSec2 { get; set; } = 0.01;  // mm/s²
    public IReadOnlyList<double>? Offsets { get; set; } // 可选逐槽残差（按 index-IndexBase 下标）

    /// <summary>槽位驱动轴的设备资源引用。</summary>
    [JsonIgnore]
    public ResourceRef? AxisRef
    {
        // Text is parsed on every read, and null is returned if parsing fails.
        get => ResourceRef.TryParse(AxisRefText, out var value) ? value : null;
        // A null or empty reference is stored as an empty string. Because of JsonIgnore, only
        // AxisRefText is serialized.
        set => AxisRefText = value is { IsEmpty: false } resource ? resource.ToString() : string.Empty;
    }

    /// <summary>由原点、pitch、direction 计算第 index 个槽位的轴位置。</summary>
    public double PositionOf(int index)
    {
        int dir = Direction >= 0 ? 1 : -1;
        // With Origin 10, IndexBase 1, Pitch 2.5 and Direction -1, slot 3 gives 10 + 2 × 2.5 × -1
        // = 5.
        double pos = Origin + (index - IndexBase) * Pitch * dir;
        if (Offsets is { Count: > 0 })
        {
            int i = index - IndexBase;
            // A slot with no entry in Offsets gets no correction. PositionOf does not check the
            // slot against Count.
            if (i >= 0 && i < Offsets.Count) pos += Offsets[i];
        }
        return pos;
    }

    /// <summary>index 是否为合法槽位（Count&lt;=0 视为无界）。</summary>
    public bool IsValidIndex(int index)
    {
        if (Count <= 0) return true;
        // With IndexBase 1 and Count 5, slots 1 to 5 are valid.
        return index >= IndexBase && index <= IndexBase + Count - 1;
    }
}

/// <summary>点位图目录（序列化根）。</summary>
public sealed class SlotMapCatalog
{
    public List<SlotMapDefinition> Maps { get; set; } = new();
}
