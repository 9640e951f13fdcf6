/*
 * Tracks the equipment service's current topology object by reference so callers learn of a
 * replacement once. BindCurrentGeneration sets the baseline, and TryConsumeTopologyReplacement
 * compares Current against it under a lock. A null lookup never counts as a replacement.
 */
using BRAVANIA.Equipment.Abstractions;

namespace BRAVANIA.Plugin.SDK.Diagnostics;

/// <summary>
/// 设备拓扑身份跟踪器，用于把“重建后应该替换运行态依赖”和“重建前的运行态尚未观测到重建”区分开。
/// </summary>
public sealed class EquipmentTopologyGenerationTracker
{
    private readonly object _sync = new();
    private object? _topologyGeneration;

    /// <summary>
    /// 绑定当前设备拓扑身份，作为后续判断依赖是否过期的基准。
    /// </summary>
    /// <param name="equipmentService">设备服务。</param>
    public void BindCurrentGeneration(IEquipmentService equipmentService)
    {
        lock (_sync)
        {
            _topologyGeneration = TryGetEquipmentGeneration(equipmentService);
        }
    }

    /// <summary>
    /// 当设备拓扑已经替换、且当前运行态第一次观察到新拓扑时返回 <c>true</c>。
    /// </summary>
    /// <param name="equipmentService">设备服务。</param>
    /// <returns>需要销毁并重建拓扑身份相关运行态依赖 Pool 时返回 <c>true</c>。</returns>
    public bool TryConsumeTopologyReplacement(IEquipmentService equipmentService)
    {
        var generation = TryGetEquipmentGeneration(equipmentService);
        // No readable topology leaves the stored baseline untouched, so a later successful read is
        // still compared against it.
        if (generation is null)
        {
            return false;
        }

        lock (_sync)
        {
            // Identity comparison, not Equals, so an equal but newly built topology object still
            // counts as replaced.
            if (ReferenceEquals(generation, _topologyGeneration))
            {
                return false;
            }

            // Storing the new object makes repeat calls return false until Current changes again.
            _topologyGeneration = generation;
            return true;
        }
    }

    private static object? TryGetEquipmentGeneration(IEquipmentService equipmentService)
    {
        if (equipmentService is null)
        {
            return null;
        }

        try
        {
            return equipmentService.Current;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }
}
