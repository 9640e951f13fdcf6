namespace BRAVANIA.Plugin.SDK.IndustryPack;

/// <summary>
/// 插件通过构造函数注入接收的、穿透程序集边界的设备包描述符
/// —— 从不通过构造函数参数接收 <see cref="BRAVANIA.Core.IndustryPackService.IIndustryPackRegistrar"/>。
/// Config 页面与插件只通过 <see cref="IIndustryPackService"/> 获得一个薄 UI 适配器。
/// </summary>
public interface IIndustryPackDefinition
{
    /// <summary>
    /// Becomes CurrentPackId when passed to SetCurrentPack.
    /// </summary>
    string PackId { get; }            // e.g. "LED"

    /// <summary>一个可选的本地化键 —— 插件不需要知道显示文本。</summary>
    string NameKey { get; }
    /// <summary>
    /// A localization key like NameKey, not display text.
    /// </summary>
    string DescriptionKey { get; }
    string Icon { get; }
    int Order { get; }
}
