using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK.IndustryPack;

/// <summary>
/// IndustryPack 的 UI 契约视图：宿主把 Core 的
/// IndustryPackRegistrar 包装后再传给插件，插件只能看见这个薄接口。
/// </summary>
public interface IIndustryPackService
{
    /// <summary>
    /// IsVisible compares step tags with this id, and SetCurrentPack changes it.
    /// </summary>
    string CurrentPackId { get; }

    /// <summary>
    /// Packs a caller can pass to SetCurrentPack by PackId.
    /// </summary>
    IReadOnlyList<IIndustryPackDefinition> Packs { get; }

    /// <summary>
    /// 当且仅当 <paramref name="tags"/> 包含当前包 id 时返回 true。
    /// 空的 tags 集合（未声明，例如"全站"基线步骤）始终可见。
    /// </summary>
    bool IsVisible(IReadOnlyCollection<string> tags);

    /// <summary>切换当前包 —— 触发 IndustryPackChanged.</summary>
    void SetCurrentPack(string packId);
}
