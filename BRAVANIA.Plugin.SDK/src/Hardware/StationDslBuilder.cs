/*
 * Adds modules to one station option. Each Module call gives the module a Guid derived from the
 * machine ID, station key and module key, lets the caller configure it through a ModuleDslBuilder,
 * then appends it to the station.
 */
using System.Security.Cryptography;
using System.Text;
using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Plugin.SDK.Hardware;

public sealed class StationDslBuilder
{
    private readonly MachineHardwareDefinition _hardware;
    private readonly StationOptions _station;

    internal StationDslBuilder(MachineHardwareDefinition hardware, StationOptions station)
    {
        _hardware = hardware;
        _station = station;
    }

    public StationDslBuilder Module(string name, Action<ModuleDslBuilder> configure)
        => Module(name, name, configure);

    public StationDslBuilder Module(string key, string name, Action<ModuleDslBuilder> configure)
    {
        ArgumentNullException.ThrowIfNull(configure);
        var moduleOpt = new ModuleOptions
        {
            Id = CreateDeterministicModuleId(_hardware.MachineId, _station.Key, key),
            Key = key,
            Name = name
        };
        var builder = new ModuleDslBuilder(_hardware, moduleOpt);
        configure(builder);
        _station.Modules.Add(moduleOpt);
        return this;
    }

    // 确定性 ModuleId：由 MD5(machineId|stationKey|moduleKey) 生成，重启后 ID 不变；
    // 未提供模组 key 时以模组名作为 key，要求同一工站内模组名唯一。
    private static Guid CreateDeterministicModuleId(string machineId, string stationKey, string moduleKey)
    {
        // Each part is trimmed, so machine " M1", station "S1", module "Feed" hash as
        // "M1|S1|Feed". The separator keeps "ab","c" apart from "a","bc". The 16-byte MD5 digest
        // exactly fills a Guid.
        var combined = $"{machineId.Trim()}|{stationKey.Trim()}|{moduleKey.Trim()}";
        var hash = MD5.HashData(Encoding.UTF8.GetBytes(combined));
        return new Guid(hash);
    }
}
