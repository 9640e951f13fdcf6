using BRAVANIA.Core.Enums;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// 数字输入点：标在 MachineHardwareDefinition 子类的 partial <see cref="DiDef"/> 属性上，
/// 由 HardwareKeysGenerator 生成属性实现、<c>Di</c> 列表与 <c>Keys.Di</c> 常量（Key 取属性名）。
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class DiAttribute(int channel, string name) : Attribute
{
    public int Channel { get; } = channel;
    public string Name { get; } = name;
    public SignalPolarity Polarity { get; set; } = SignalPolarity.ActiveHigh;
}

/// <summary>数字输出点（partial <see cref="DoDef"/> 属性）。</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class DoAttribute(int channel, string name) : Attribute
{
    public int Channel { get; } = channel;
    public string Name { get; } = name;
    public SignalPolarity Polarity { get; set; } = SignalPolarity.Normal;
}

/// <summary>模拟输入点（partial <see cref="AiDef"/> 属性）。</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class AiAttribute(int channel, string name) : Attribute
{
    public int Channel { get; } = channel;
    public string Name { get; } = name;
}

/// <summary>模拟输出点（partial <see cref="AoDef"/> 属性）。</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class AoAttribute(int channel, string name) : Attribute
{
    public int Channel { get; } = channel;
    public string Name { get; } = name;
}

/// <summary>轴（partial <see cref="AxisDef"/> 属性）；可选参数的默认值与 <see cref="AxisDef"/> 相同。</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class AxisAttribute(int index, string name, double pulsePerMm) : Attribute
{
    public int Index { get; } = index;
    public string Name { get; } = name;
    public double PulsePerMm { get; } = pulsePerMm;
    public double LeadMm { get; set; }
    public int MicroStep { get; set; }
    public int HomeMode { get; set; } = -1;
    public int HomeDirection { get; set; } = -1;
}

/// <summary>TCP 端点（partial <see cref="TcpDef"/> 属性）。</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class TcpAttribute(string address, string name) : Attribute
{
    public string Address { get; } = address;
    public string Name { get; } = name;
}
