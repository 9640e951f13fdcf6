/*
 * Holds the equipment configuration tree: equipment, stations, modules, components, then hardware
 * and functional slots. Module parameters and component extras are kept as raw JsonElement values.
 * The enums give the slot and resource kinds. The static helpers copy slots field by field and
 * merge template functional slots into a component by key.
 */
using System.Text.Json;

namespace BRAVANIA.Equipment.Config;

/// <summary>
/// 设备组态：设备 → 工站 → 模组 → 组件 → 槽位。
/// </summary>
public sealed class EquipmentOptions
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public List<StationOptions> Stations { get; set; } = new();
}

public sealed class StationOptions
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public List<ModuleOptions> Modules { get; set; } = new();
}

public sealed class ModuleOptions
{
    public Guid Id { get; set; }
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string TemplateId { get; set; } = string.Empty;
    public List<ComponentOptions> Components { get; set; } = new();
    /// <summary>
    /// Values stay as JsonElement, so any JSON shape survives deserialization and is read only by
    /// whoever uses the parameter.
    /// </summary>
    public Dictionary<string, JsonElement> Parameters { get; set; } = new();
}

public sealed class ComponentOptions
{
    public string Name { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public List<HardwareSlotOptions> HardwareSlots { get; set; } = new();
    public List<FunctionalSlotOptions> FunctionalSlots { get; set; } = new();
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

/// <summary>
/// 硬件槽位：BoundValue 为绑定的通道号 / 轴号 / TCP 地址。
/// </summary>
public sealed class HardwareSlotOptions
{
    public Guid Id { get; set; }
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public HardwareSlotKind Kind { get; set; }
    public bool Required { get; set; }
    public string? BoundValue { get; set; }
}

/// <summary>
/// 功能槽位：组件对外提供的功能资源。
/// </summary>
public sealed class FunctionalSlotOptions
{
    public Guid Id { get; set; }
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public FunctionalResourceKind Kind { get; set; }
    public bool Required { get; set; }
}

/// <summary>
/// 硬件槽位类型。短名（DI/DO/AI/AO/Tcp）是长名的别名，取值相同。
/// </summary>
public enum HardwareSlotKind
{
    /// <summary>
    /// DigitalInput is 0, the value an unset Kind holds.
    /// </summary>
    DigitalInput,
    DigitalOutput,
    AnalogInput,
    AnalogOutput,
    Axis,
    TcpEndpoint,
    /// <summary>
    /// The short names reuse the long members' values, so parsing "DI" or "DigitalInput" gives the
    /// same value, and the two cannot be told apart afterwards.
    /// </summary>
    DI = DigitalInput,
    DO = DigitalOutput,
    AI = AnalogInput,
    AO = AnalogOutput,
    Tcp = TcpEndpoint,
}

/// <summary>
/// 功能资源类型。
/// </summary>
public enum FunctionalResourceKind
{
    SignalTower,
    VacuumGauge,
    FlowMeter,
    MassFlowController,
    PlasmaPower,
    Valve,
}

/// <summary>
/// 硬件槽位辅助方法。
/// </summary>
public static class ComponentHardwareSlots
{
    /// <summary>逐字段复制槽位。</summary>
    public static HardwareSlotOptions Clone(HardwareSlotOptions slot) => new()
    {
        Id = slot.Id,
        Key = slot.Key,
        Name = slot.Name,
        Kind = slot.Kind,
        Required = slot.Required,
        BoundValue = slot.BoundValue
    };
}

/// <summary>
/// 功能槽位辅助方法。
/// </summary>
public static class ComponentFunctionalSlots
{
    /// <summary>逐字段复制槽位。</summary>
    public static FunctionalSlotOptions Clone(FunctionalSlotOptions slot) => new()
    {
        Id = slot.Id,
        Key = slot.Key,
        Name = slot.Name,
        Kind = slot.Kind,
        Required = slot.Required
    };

    /// <summary>补齐组件缺少的模板槽位（Key 忽略大小写）；已有的槽位保持不变。</summary>
    public static void EnsureTemplateSlots(ComponentOptions component, IEnumerable<FunctionalSlotOptions> templateSlots)
    {
        // Each template slot is checked against the component's current list, which already holds
        // slots added earlier in this loop. With an existing "valve" and template slots "Valve",
        // "Gauge" and "gauge", only one "Gauge" clone is added.
        foreach (var slot in templateSlots)
        {
            if (!component.FunctionalSlots.Any(existing => string.Equals(existing.Key, slot.Key, StringComparison.OrdinalIgnoreCase)))
            {
                // A clone is added, so later edits to the component's slot do not change the
                // template object.
                component.FunctionalSlots.Add(Clone(slot));
            }
        }
    }
}
