/*
 * Example machine definition. Hardware points are partial properties whose attributes give the
 * channel or index and a display name. The equipment tree is built through a fluent DSL that binds
 * slots by the generated Keys constants. AutoRegister plus the two Singleton<T> attributes make
 * the registration generator list the class under both provider interfaces as a singleton.
 */
using BRAVANIA.Core.Config;
using BRAVANIA.Equipment.Config;
using BRAVANIA.Flow.Abstractions;
using BRAVANIA.Flow.Models;
using BRAVANIA.Plugin.SDK.Hardware;
using BRAVANIA.Plugin.SDK.Registration;

namespace DemoMachinePlugin;

/// <summary>
/// 演示机型：硬件点位由 [Di]/[Do]/[Ai]/[Ao]/[Axis]/[Tcp] 声明，设备组态由 DSL 按 Key 绑定。
/// </summary>
[AutoRegister]
[Singleton<IFlowProjectTemplateProvider>]
[Singleton<IMachineHardwareConfigProvider>]
public sealed partial class DemoMachine : MachineDefinition
{
    public override string MachineId => "DEMO01";

    public override string MachineTypeName => "演示机型";

    [Di(0, "启动按钮")] public partial DiDef StartButton { get; }
    [Di(1, "停止按钮")] public partial DiDef StopButton { get; }
    [Di(2, "复位按钮")] public partial DiDef ResetButton { get; }
    [Di(3, "急停按钮")] public partial DiDef EStopButton { get; }
    [Di(4, "夹紧气缸原点")] public partial DiDef ClampOrigin { get; }
    [Di(5, "夹紧气缸伸出到位")] public partial DiDef ClampExtended { get; }

    [Do(0, "红灯")] public partial DoDef RedLamp { get; }
    [Do(1, "黄灯")] public partial DoDef YellowLamp { get; }
    [Do(2, "绿灯")] public partial DoDef GreenLamp { get; }
    [Do(3, "夹紧气缸伸出阀")] public partial DoDef ClampExtend { get; }
    [Do(4, "夹紧气缸缩回阀")] public partial DoDef ClampRetract { get; }

    [Ai(0, "腔体真空度")] public partial AiDef ChamberVacuum { get; }
    [Ao(0, "气体流量设定")] public partial AoDef GasFlowSetpoint { get; }

    /// <summary>
    /// AxisX overrides HomeMode to 1 and HomeDirection to 0 from their -1 defaults, leaving LeadMm
    /// and MicroStep at 0. AxisZ sets only LeadMm to 5 and keeps both home values at -1.
    /// </summary>
    [Axis(0, "X 轴", 1000, HomeMode = 1, HomeDirection = 0)] public partial AxisDef AxisX { get; }
    [Axis(1, "Z 轴", 2000, LeadMm = 5)] public partial AxisDef AxisZ { get; }

    [Tcp("127.0.0.1:502", "PLC")] public partial TcpDef Plc { get; }

    /// <summary>
    /// Groups refer to points through Keys constants rather than strings. The station key stage-1,
    /// module key loader and group key operation-panel form the path used by the slot placeholder
    /// in Program.
    /// </summary>
    public override EquipmentOptions BuildEquipmentOptions() =>
        Equipment("演示设备", "SDK 示例")
            .Station("stage-1", "工站 1", station => station
                .Module("loader", "上料模组", module => module
                    .OperationPanelGroup("operation-panel", panel => panel
                        .Di(Keys.Di.StartButton).Di(Keys.Di.StopButton).Di(Keys.Di.ResetButton).Di(Keys.Di.EStopButton))
                    .SignalTowerGroup("signal-tower", tower => tower
                        .Do(Keys.Do.RedLamp).Do(Keys.Do.YellowLamp).Do(Keys.Do.GreenLamp))
                    .DoubleSolenoidCylinder("clamp", cylinder => cylinder
                        .Di(Keys.Di.ClampOrigin).Di(Keys.Di.ClampExtended).Do(Keys.Do.ClampExtend).Do(Keys.Do.ClampRetract))))
            .Build();

    public override FlowProject CreateFlowProject() => new();

    protected override IEnumerable<KeyValuePair<string, object?>> BuildAdditionalConfig() =>
        [new("Sensor:ClampTimeoutMs", 3000)];
}
