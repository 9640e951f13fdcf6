namespace BRAVANIA.Core.Enums;

/// <summary>
/// 数字量信号极性。
/// </summary>
public enum SignalPolarity
{
    /// <summary>常规（非反相）电平。</summary>
    Normal,

    /// <summary>高电平有效，即常规电平。</summary>
    ActiveHigh = Normal,
}
