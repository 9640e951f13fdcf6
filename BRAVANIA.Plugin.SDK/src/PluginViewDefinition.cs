namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 插件视图定义
/// </summary>
public sealed class PluginViewDefinition
{
    /// <summary>
    /// 视图ID
    /// </summary>
    public string ViewId { get; set; } = string.Empty;

    /// <summary>
    /// 视图名称
    /// </summary>
    public string ViewName { get; set; } = string.Empty;

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// 图标
    /// </summary>
    public string Icon { get; set; } = "Package";

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int Order { get; set; } = 100;

    /// <summary>
    /// 分类
    /// </summary>
    public string Category { get; set; } = "ViewCategory.General";

    /// <summary>
    /// 是否显示在导航栏
    /// </summary>
    public bool ShowInNavigation { get; set; } = true;

    /// <summary>
    /// 适用于的行业包ID列表
    /// </summary>
    public IReadOnlyCollection<string> IndustryPackIds { get; set; } = Array.Empty<string>();
}
