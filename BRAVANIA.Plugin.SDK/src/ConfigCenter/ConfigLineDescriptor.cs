namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>
/// 配置线路拓扑描述。
/// </summary>
public sealed class ConfigLineDescriptor
{
    /// <summary>
    /// 配置线路稳定业务编码。
    /// </summary>
    public string LineId { get; init; } = string.Empty;

    /// <summary>
    /// 线路显示名称的稳定 i18n key。
    /// </summary>
    public string NameKey { get; init; } = string.Empty;

    /// <summary>
    /// 配置线路图标逻辑名。
    /// </summary>
    public string Icon { get; init; } = "Settings";

    /// <summary>
    /// 线路简介的稳定 i18n key。
    /// </summary>
    public string? DescriptionKey { get; init; }

    /// <summary>
    /// 线路内稳定排序值。
    /// </summary>
    public int Order { get; init; }

    /// <summary>
    /// 线路内配置步骤声明。
    /// </summary>
    public IReadOnlyList<ConfigStepDescriptor> Steps { get; init; } = Array.Empty<ConfigStepDescriptor>();
}
