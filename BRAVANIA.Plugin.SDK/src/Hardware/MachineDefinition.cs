/*
 * Abstract base for one machine model. Subclasses supply the display name, the equipment options
 * and the flow template. The class exposes them, with the inherited MachineId, default config and
 * motion options, through explicit implementations of a flow-template provider and a
 * hardware-config provider. Both providers report the same MachineTypeId and MachineTypeName.
 */
using BRAVANIA.Core.Config;
using BRAVANIA.Equipment.Config;
using BRAVANIA.Flow.Abstractions;
using BRAVANIA.Flow.Models;
using System.Collections.Generic;
using System.Text.Json;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// 设备机型完整定义：一个类表达一个机型的全部配置。
/// </summary>
public abstract class MachineDefinition : MachineHardwareDefinition,
    IFlowProjectTemplateProvider, IMachineHardwareConfigProvider
{
    #region 子类必须实现

    /// <summary>机型显示名称</summary>
    public abstract string MachineTypeName { get; }

    /// <summary>构建设备类配置（AxisReference / IoReference / 动作绑定）</summary>
    public abstract EquipmentOptions BuildEquipmentOptions();

    /// <summary>
    /// 创建动作模板（Flow 节点图）。
    /// </summary>
    public abstract FlowProject CreateFlowProject();

    #endregion

    #region 可选覆盖

    /// <summary>机型描述</summary>
    public virtual string Description => string.Empty;

    /// <summary>排序权重</summary>
    public virtual int Order => 100;

    /// <summary>追加额外配置（传感器超时等）</summary>
    protected virtual IEnumerable<KeyValuePair<string, object?>> BuildAdditionalConfig()
        => System.Linq.Enumerable.Empty<KeyValuePair<string, object?>>();

    /// <summary>
    /// 适用行业包 ID 集合。返回空列表表示通用机型；填入行业包 ID 则只在选中对应行业包时显示。
    /// </summary>
    public virtual IReadOnlyCollection<string> IndustryPackIds => System.Array.Empty<string>();

    #endregion

    /// <summary>开始定义一个设备</summary>
    protected EquipmentDslBuilder Equipment(string name, string? description = null)
        => new EquipmentDslBuilder(this, name, description);

    #region IFlowProjectTemplateProvider 实现

    /// <summary>
    /// The template ID is the inherited MachineId, not a separate value, so both providers identify
    /// the model the same way.
    /// </summary>
    string IFlowProjectTemplateProvider.MachineTypeId => MachineId;
    string IFlowProjectTemplateProvider.MachineTypeName => MachineTypeName;
    string IFlowProjectTemplateProvider.Description => Description;
    int IFlowProjectTemplateProvider.Order => Order;

    FlowProject IFlowProjectTemplateProvider.CreateDefaultProject() => CreateFlowProject();

    IReadOnlyDictionary<string, object?> IFlowProjectTemplateProvider.GetDefaultConfig()
    {
        // Base defaults go in first, with case-insensitive keys, and additional config then
        // overwrites them. For example, default "Timeout"=5 plus additional "timeout"=10 leaves
        // one entry, keyed "Timeout", with value 10. Defaults with two keys differing only in case
        // make this constructor throw.
        var result = new Dictionary<string, object?>(BuildDefaultConfig(), System.StringComparer.OrdinalIgnoreCase);
        foreach (var kv in BuildAdditionalConfig())
            result[kv.Key] = kv.Value;

        return result;
    }

    /// <summary>
    /// BuildEquipmentOptions runs on every call, and the result is serialized with camelCase names
    /// and indentation.
    /// </summary>
    string? IFlowProjectTemplateProvider.GetDefaultEquipmentJson()
        => JsonSerializer.Serialize(BuildEquipmentOptions(), EquipmentJsonOptions);

    /// <summary>
    /// Static, so one options instance is shared by every machine model and call.
    /// </summary>
    private static readonly JsonSerializerOptions EquipmentJsonOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true
    };

    #endregion

    #region IMachineHardwareConfigProvider 实现

    string IMachineHardwareConfigProvider.MachineTypeId => MachineId;
    string IMachineHardwareConfigProvider.MachineTypeName => MachineTypeName;
    /// <summary>
    /// Delegates to the inherited BuildMotionOptions, and the result may be null.
    /// </summary>
    BRAVANIA.Core.Config.Options.MotionOptions? IMachineHardwareConfigProvider.CreateDefaultMotionOptions() => BuildMotionOptions();

    #endregion
}
