using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 设置视图定义
/// </summary>
public sealed class SettingViewDefinition
{
    /// <summary>
    /// 设置视图ID
    /// </summary>
    public string SettingId { get; set; } = string.Empty;

    /// <summary>
    /// 设置名称
    /// </summary>
    public string SettingName { get; set; } = string.Empty;

    /// <summary>
    /// 图标
    /// </summary>
    public string Icon { get; set; } = "Settings";

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int Order { get; set; } = 100;

    /// <summary>
    /// 适用于的行业包ID列表
    /// </summary>
    public IReadOnlyCollection<string> IndustryPackIds { get; set; } = Array.Empty<string>();

    /// <summary>
    /// 设置文件唯一编号，持久化键
    /// </summary>
    public string? SectionId { get; set; }

    /// <summary>
    /// 本地化键（如 Menu.SystemSetting.Category_RunParam）
    /// </summary>
    public string? NameKey { get; set; }

    /// <summary>
    /// 设置视图所需的最低操作员级别。
    /// </summary>
    public OperationMode MinOperationMode { get; set; } = OperationMode.Operator;
}
