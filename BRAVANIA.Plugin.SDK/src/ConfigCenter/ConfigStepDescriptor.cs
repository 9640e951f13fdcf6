namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>
/// 单个配置步骤目标描述。
/// </summary>
public sealed class ConfigStepDescriptor
{
    /// <summary>
    /// 配置步骤稳定业务编码。
    /// </summary>
    public string StepId { get; init; } = string.Empty;

    /// <summary>
    /// 步骤显示名称的稳定 i18n key。
    /// </summary>
    public string NameKey { get; init; } = string.Empty;

    /// <summary>
    /// 配置步骤图标逻辑名。
    /// </summary>
    public string Icon { get; init; } = "Settings";

    /// <summary>
    /// 跳转目标。
    /// </summary>
    public ConfigPageTargetKind TargetKind { get; init; }

    /// <summary>
    /// 跳转目标稳定 ID。
    /// </summary>
    public string TargetId { get; init; } = string.Empty;

    /// <summary>
    /// 步骤简介的稳定 i18n key。
    /// </summary>
    public string? DescriptionKey { get; init; }

    /// <summary>
    /// 步骤完成是否计入配置进度。
    /// </summary>
    public bool CountsForProgress { get; init; } = true;

    /// <summary>
    /// 步骤内稳定排序值。
    /// </summary>
    public int Order { get; init; }

    /// <summary>
    /// 当前步骤内嵌的前置步骤稳定 ID。Host 只在有效步骤列表中解析该值。
    /// </summary>
    public string? PrerequisiteStepId { get; init; }

    /// <summary>
    /// 声明步骤只在这些当前生效产业包内显示；为空表示通用步骤。
    /// </summary>
    public IReadOnlyCollection<string> IndustryPackIds { get; init; } = Array.Empty<string>();
}
