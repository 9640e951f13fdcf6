/*
 * Contract through which a machine type supplies its default Flow project, default config entries
 * and optional default equipment JSON, ordered by Order.
 */
using BRAVANIA.Flow.Models;

namespace BRAVANIA.Flow.Abstractions;

/// <summary>
/// 机型的 Flow 项目模板提供器：默认项目、默认配置与默认设备组态。
/// </summary>
public interface IFlowProjectTemplateProvider
{
    string MachineTypeId { get; }
    string MachineTypeName { get; }
    string Description { get; }
    int Order { get; }
    FlowProject CreateDefaultProject();
    IReadOnlyDictionary<string, object?> GetDefaultConfig();
    string? GetDefaultEquipmentJson();
}
