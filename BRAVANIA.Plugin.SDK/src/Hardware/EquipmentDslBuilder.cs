/*
 * Builds an equipment configuration tree through nested fluent callbacks. Station creates a
 * station option, lets the caller fill it through a StationDslBuilder, then appends it. Build
 * walks the finished tree and rejects any required emergency-stop or interlock slot left unbound
 * before returning the options. The hardware definition is only handed down to each child builder.
 */
using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// 设备组态 DSL 建造器。通过 MachineHardwareDefinition 解析通道别名，
/// 构建出一份 BRAVANIA.Equipment.Config.EquipmentOptions 供注入。
/// </summary>
public sealed class EquipmentDslBuilder
{
    private readonly MachineHardwareDefinition _hardware;
    private readonly EquipmentOptions _options;

    internal EquipmentDslBuilder(MachineHardwareDefinition hardware, string name, string description)
    {
        _hardware = hardware;
        _options = new EquipmentOptions
        {
            Name = name,
            Description = description
        };
    }

    public EquipmentDslBuilder Station(string key, string name, Action<StationDslBuilder> configure)
    {
        ArgumentNullException.ThrowIfNull(configure);
        var stationOpt = new StationOptions { Key = key, Name = name };
        var builder = new StationDslBuilder(_hardware, stationOpt);
        // The station is appended only after configure returns, so an exception inside the
        // callback leaves it out of the options.
        configure(builder);
        _options.Stations.Add(stationOpt);
        return this;
    }

    public EquipmentOptions Build()
    {
        ValidateSafetyCriticalSlotsBound(_options);
        // This returns the builder's own options instance, not a copy, so a Station call after
        // Build changes the returned object too.
        return _options;
    }

    /// <summary>
    /// 安全关键领域槽位（急停 / 联锁等）必须绑定到真实硬件通道，未绑定时在构建期显式失败。
    /// </summary>
    internal static readonly IReadOnlySet<string> SafetyCriticalSlotKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "emergencyStopButton",
        "interlock"
    };

    private static void ValidateSafetyCriticalSlotsBound(EquipmentOptions options)
    {
        foreach (var station in options.Stations)
        {
            foreach (var module in station.Modules)
            {
                foreach (var component in module.Components)
                {
                    foreach (var slot in component.HardwareSlots)
                    {
                        // Key matching is case-insensitive, so "Interlock" also counts. Optional
                        // slots and slots with a non-blank bound value pass. The first offending
                        // slot stops the walk with an exception.
                        if (slot.Required && SafetyCriticalSlotKeys.Contains(slot.Key) && string.IsNullOrWhiteSpace(slot.BoundValue))
                        {
                            throw new InvalidOperationException(
                                $"安全槽位未绑定：工站 '{station.Key}' / 模组 '{module.Key}' / 组件 '{component.Name}' 的必需安全槽位 '{slot.Key}' 未绑定任何硬件通道。" +
                                $"急停 / 联锁等安全槽位必须显式绑定，例如 .Di(\"<硬件Key>\", \"{slot.Key}\")。");
                        }
                    }
                }
            }
        }
    }
}
