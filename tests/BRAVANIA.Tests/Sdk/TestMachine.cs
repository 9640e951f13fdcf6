/*
 * Describes sample machine M1 with plain lists that the hardware tests read back: DI, DO, AI, AO,
 * axis and TCP entries, an equipment DSL layout with one DoorClosed input, and extra config
 * entries. The lists leave gaps, such as DI 5, DO 1 and axes 1 and 2, and the tests check the
 * generated filler for them.
 */
using BRAVANIA.Core.Enums;
using BRAVANIA.Equipment.Config;
using BRAVANIA.Flow.Models;
using BRAVANIA.Plugin.SDK.Hardware;

namespace BRAVANIA.Tests.Sdk;

/// <summary>A machine as a plugin writes one, with hand-written channel lists.</summary>
internal sealed class TestMachine : MachineDefinition
{
    public override string MachineId => "M1";
    public override string MachineTypeName => "测试机";
    public override IReadOnlyList<DiDef> Di { get; } =
    [
        new(0, "StartButton", "启动按钮"), new(1, "StopButton", "停止按钮"), new(2, "ResetButton", "复位按钮"),
        new(3, "EStop", "急停按钮"), new(4, "Aux", "备用输入"), new(6, "RunButton", "运行按钮"), new(7, "DoorClosed", "门", SignalPolarity.Normal),
    ];
    public override IReadOnlyList<DoDef> Do { get; } = [new(0, "RedLamp", "红灯"), new(2, "Beacon", "指示")];
    public override IReadOnlyList<AiDef> Ai { get; } = [new(1, "Vacuum", "真空度")];
    public override IReadOnlyList<AoDef> Ao { get; } = [new(0, "FlowSet", "流量设定")];
    public override IReadOnlyList<AxisDef> Axes { get; } =
        [new(0, "X", "X 轴", 1000, HomeMode: 1), new(3, "Z", "Z 轴", 2000, LeadMm: 5, HomeDirection: 0)];
    public override IReadOnlyList<TcpDef> Tcps { get; } = [new("Plc", "127.0.0.1:502", "PLC")];

    public EquipmentDslBuilder Dsl() => Equipment("测试设备");

    public override EquipmentOptions BuildEquipmentOptions() =>
        Dsl().Station("s1", "工站 1", station => station.Module("m1", module => module.IoGroup("io", io => io.Di("DoorClosed")))).Build();

    public override FlowProject CreateFlowProject() => new();

    protected override IEnumerable<KeyValuePair<string, object?>> BuildAdditionalConfig() =>
        [new("io:di:startbutton", 9), new("Sensor:TimeoutMs", 3000)];
}
