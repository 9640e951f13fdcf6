/*
 * Configuration shapes for motion cards and plugin enablement. MotionOptions lists cards, and each
 * card carries axis and DI/DO/AI/AO channel lists beside separate count fields. The counts and the
 * list lengths are independent properties, and nothing here keeps them equal.
 */
using BRAVANIA.Core.Enums;

namespace BRAVANIA.Core.Config.Options;

/// <summary>
/// 运动配置：每块运动卡一项。
/// </summary>
public sealed class MotionOptions
{
    public List<MotionCardOptions> Cards { get; set; } = new();
}

/// <summary>
/// 单块运动卡配置：轴与 DI/DO/AI/AO 通道。
/// </summary>
public sealed class MotionCardOptions
{
    public string CardType { get; set; } = string.Empty;
    public string CardName { get; set; } = string.Empty;
    public int CardId { get; set; }
    public int AxisCount { get; set; }
    public List<MotionAxisOptions> Axis { get; set; } = new();
    public int DiCount { get; set; }
    public List<MotionIoChannelOptions> Di { get; set; } = new();
    public int DoCount { get; set; }
    public List<MotionIoChannelOptions> Do { get; set; } = new();
    /// <summary>
    /// AdCount goes with the Ai list, and DaCount goes with the Ao list.
    /// </summary>
    public int AdCount { get; set; }
    public List<MotionAnalogChannelOptions> Ai { get; set; } = new();
    public int DaCount { get; set; }
    public List<MotionAnalogChannelOptions> Ao { get; set; } = new();
}

/// <summary>
/// 单轴配置。
/// </summary>
public sealed class MotionAxisOptions
{
    public string Name { get; set; } = string.Empty;
    public bool IsEnabled { get; set; }
    public double PulsePerMm { get; set; }
    public int HomeMode { get; set; }
    public int HomeDirection { get; set; }
}

/// <summary>
/// 数字量通道配置。
/// </summary>
public sealed class MotionIoChannelOptions
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to 0, which is Normal and, by alias, ActiveHigh.
    /// </summary>
    public SignalPolarity Polarity { get; set; }
}

/// <summary>
/// 模拟量通道配置。
/// </summary>
public sealed class MotionAnalogChannelOptions
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}

/// <summary>
/// 插件启用配置（Plugins.json）：插件 ID → 是否启用。
/// </summary>
public sealed class PluginEnablementOptions
{
    /// <summary>
    /// Has no initializer, so it stays null when nothing assigns it, unlike the list properties,
    /// which start empty.
    /// </summary>
    public Dictionary<string, bool>? EnabledById { get; set; }
}
