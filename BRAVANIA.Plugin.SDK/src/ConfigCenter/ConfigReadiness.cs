namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>正规化的配置就绪状态（"未配置" 必须是一个第一类值，而非静默的空集合）。</summary>
public enum ConfigReadiness
{
    /// <summary>未配置 —— 没有任何配置记录 / 必填项为空。首启默认 &amp; 必填缺失等价。</summary>
    NotConfigured,

    /// <summary>已完整配置且健康。</summary>
    Configured,

    /// <summary>已配置但存在待处理问题（校验错误、行级冲突、映射失配等）—— 隐藏的失败模式。</summary>
    HasIssues,
}
