using BRAVANIA.Core.Enums;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// Polarity defaults to active-high when not given.
/// </summary>
public sealed record DiDef(
    int Channel,
    string Key,
    string Name,
    SignalPolarity Polarity = SignalPolarity.ActiveHigh
);

/// <summary>数字输出定义（DSL 传入）</summary>
public sealed record DoDef(int Channel, string Key, string Name, SignalPolarity Polarity = SignalPolarity.Normal);

/// <summary>模拟输入定义（DSL 传入）</summary>
public sealed record AiDef(int Channel, string Key, string Name);

/// <summary>模拟输出定义（DSL 传入）</summary>
public sealed record AoDef(int Channel, string Key, string Name);

/// <summary>轴定义（DSL 传入）</summary>
/// <param name="Index">轴号（0-based）</param>
/// <param name="Key">唯一标识</param>
/// <param name="Name">显示名称</param>
/// <param name="PulsePerMm">脉冲/毫米（0=默认 compute）</param>
/// <param name="LeadMm">丝杆导程（0=默认）</param>
/// <param name="MicroStep">细分倍数（0=默认）</param>
/// <param name="HomeMode">HOME 模式（-1=默认 compute）</param>
/// <param name="HomeDirection">HOME 方向（-1=默认 compute）</param>
public sealed record AxisDef(
    int Index,
    string Key,
    string Name,
    double PulsePerMm,
    double LeadMm = 0,
    int MicroStep = 0,
    int HomeMode = -1,
    int HomeDirection = -1);

/// <summary>TCP 端点定义（DSL 传入）</summary>
public sealed record TcpDef(string Key, string Address, string Name);
