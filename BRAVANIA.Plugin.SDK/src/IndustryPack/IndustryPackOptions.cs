using BRAVANIA.Core.Config;

namespace BRAVANIA.Plugin.SDK.IndustryPack;

/// <summary>
/// 行业包平台基础配置，配置路径为 "IndustryPack"。
/// </summary>
[ConfigPath("IndustryPack")]
public sealed class IndustryPackOptions
{
    /// <summary>
    /// 当前行业包标识。
    /// </summary>
    public string CurrentPackId { get; set; } = string.Empty;

    /// <summary>
    /// 平台能力启用映射（能力 ID → 是否启用）。
    /// </summary>
    public Dictionary<string, bool> EnabledPlatformFeatures { get; set; } = new();

    /// <summary>
    /// 流程插件启用映射（插件 ID → 是否激活）。
    /// </summary>
    public Dictionary<string, bool> EnabledProcessPlugins { get; set; } = new();
}
