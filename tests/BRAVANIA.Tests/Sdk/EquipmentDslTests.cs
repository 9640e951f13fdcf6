using BRAVANIA.Core.Resources;
using BRAVANIA.Equipment.Config;
using BRAVANIA.Plugin.SDK.Hardware;

namespace BRAVANIA.Tests.Sdk;

public class EquipmentDslTests
{
    private readonly TestMachine _machine = new();

    /// <summary>
    /// Only the station key can be varied, so the ID test can show that the key feeds into the
    /// derived IDs.
    /// </summary>
    private EquipmentOptions BuildLine(string stationKey = "s1") => _machine.Dsl()
        .Station(stationKey, "工站 1", station => station
            .Module("m1", "模组", module => module
                .OperationPanelGroup("panel", panel => panel.Di("StartButton").Di("EStop").Di("Aux"))
                .SignalTowerGroup("tower", tower => tower.Do("RedLamp").Do("Beacon"))
                .AxisGroup("axes", axes => axes.Axis("Z"))
                .CommGroup("comm", comm => comm.Tcp("Plc"))
                .Template("tpl-1")
                .Parameter("speed", 12.5)
                .Parameter(" ", 1)))
        .Build();

    private static Dictionary<string, string?> Bound(ComponentOptions component) =>
        component.HardwareSlots.ToDictionary(slot => slot.Key, slot => slot.BoundValue);

    [Fact]
    public void Dsl_BuildsStationsModulesAndPresets_BindingByKeywordThenByOrder()
    {
        var module = Assert.Single(Assert.Single(BuildLine().Stations).Modules);
        Assert.Equal(("m1", "模组", "tpl-1"), (module.Key, module.Name, module.TemplateId));
        Assert.Equal(12.5, Assert.Single(module.Parameters).Value.GetDouble());

        var panel = module.Components[0];
        // StartButton and EStop bind to their keyword slots, with channels "0" and "3". Aux has no
        // keyword, so it fills the first empty slot in order, stopButton, with channel "4", and
        // resetButton stays unbound.
        Assert.Equal(new Dictionary<string, string?>
        {
            ["startButton"] = "0", ["stopButton"] = "4", ["resetButton"] = null, ["emergencyStopButton"] = "3",
        }, Bound(panel));

        // 三色灯不按顺序补位：无颜色关键字的输出生成独立槽位
        var tower = module.Components[1];
        Assert.Equal("0", Bound(tower)["red"]);
        // Beacon has no colour keyword, so it gets its own DigitalOutput_Beacon slot rather than
        // filling an empty colour slot.
        Assert.Equal("2", Bound(tower)["DigitalOutput_Beacon"]);
        Assert.Equal("signalTower", Assert.Single(tower.FunctionalSlots).Key);

        var axis = Assert.Single(module.Components[2].HardwareSlots);
        // An axis slot key is "Axis_" followed by the axis name; the display name and channel come
        // from the machine definition.
        Assert.Equal(("Axis_Z", "Z 轴", "3", HardwareSlotKind.Axis), (axis.Key, axis.Name, axis.BoundValue, axis.Kind));
        var tcp = Assert.Single(module.Components[3].HardwareSlots);
        Assert.Equal(("TcpEndpoint_Plc", "127.0.0.1:502"), (tcp.Key, tcp.BoundValue));
    }

    [Fact]
    public void Dsl_GivesDeterministicModuleAndSlotIds()
    {
        static Guid[] Ids(EquipmentOptions options) =>
        [
            .. options.Stations.SelectMany(s => s.Modules).Select(m => m.Id),
            .. options.Stations.SelectMany(s => s.Modules).SelectMany(m => m.Components)
                .SelectMany(c => c.HardwareSlots.Select(slot => slot.Id).Concat(c.FunctionalSlots.Select(slot => slot.Id))),
        ];

        var first = Ids(BuildLine());
        // The same input yields the same IDs, so the IDs are derived and not random.
        Assert.Equal(first, Ids(BuildLine()));
        Assert.DoesNotContain(Guid.Empty, first);
        Assert.Equal(first.Length, first.Distinct().Count());
        // Changing only the station key changes the module ID.
        Assert.NotEqual(first[0], Ids(BuildLine("s2"))[0]);
    }

    [Fact]
    public void Dsl_ExplicitSlotKeys_Conflicts_AndUnboundSafetySlot()
    {
        var io = Assert.Single(Assert.Single(Assert.Single(_machine.Dsl()
            .Station("s1", "工站", station => station.Module("m1", module => module
                .IoGroup("io", c => c.Di("DoorClosed", " door ", "门禁").Di("doorclosed", "DOOR").Di("Aux"))))
            .Build().Stations).Modules).Components);
        // The key " door " is trimmed to "door". "doorclosed" with key "DOOR" matches the first
        // entry ignoring case, so it is dropped, keeping "门禁". Aux gets the generated key
        // DigitalInput_Aux and its name from the machine.
        Assert.Equal([("door", "门禁", "7"), ("DigitalInput_Aux", "备用输入", "4")], io.HardwareSlots.Select(s => (s.Key, s.Name, s.BoundValue)));

        void Module(Action<ModuleDslBuilder> configure) => _machine.Dsl().Station("s1", "工站", s => s.Module("m1", configure)).Build();

        // Two signals with the same explicit key throw, whether both are inputs or one is an
        // output.
        Assert.Throws<InvalidOperationException>(() => Module(m => m.IoGroup("io", c => c.Di("StartButton", "x").Di("StopButton", "x"))));
        Assert.Throws<InvalidOperationException>(() => Module(m => m.IoGroup("io", c => c.Di("StartButton", "x").Do("RedLamp", "x"))));
        // RunButton is expected to claim startButton after StartButton already holds it, and the
        // message names the slot and the channel already bound there.
        var keywordConflict = Assert.Throws<InvalidOperationException>(() => Module(m => m.OperationPanelGroup("panel", p => p.Di("EStop").Di("StartButton").Di("RunButton"))));
        Assert.Contains("'startButton' 已绑定通道 '0'", keywordConflict.Message);
        // A panel with only StartButton leaves emergencyStopButton unbound, and the build throws
        // naming that slot.
        var unbound = Assert.Throws<InvalidOperationException>(() => Module(m => m.OperationPanelGroup("panel", p => p.Di("StartButton"))));
        Assert.Contains("emergencyStopButton", unbound.Message);
        // A signal the machine does not define raises KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => Module(m => m.IoGroup("io", c => c.Di("Missing"))));
    }

    [Fact]
    public void Placeholders_ResolveToSlotReferences_LeavingUnresolvedOnesVerbatimAndListedOnce()
    {
        var equipment = BuildLine();
        var slots = equipment.Stations[0].Modules[0].Components.SelectMany(c => c.HardwareSlots).ToList();
        var estop = slots.Single(s => s.Key == "emergencyStopButton").Id;
        var axis = slots.Single(s => s.Key == "Axis_Z").Id;

        var json = MonitorRuleTemplatePlaceholders.Resolve(
            """{"a":"$slot://s1/m1/panel/di:emergencyStopButton","b":"$slot://S1/M1/axes/AXIS:Z","c":"$slot://s1/m1/panel/do:red","d":"$slot://s1/m1/panel/do:red"}""",
            equipment,
            out var unresolved);

        Assert.Equal(
            $$"""{"a":"{{new ResourceRef(ResourceKind.DigitalInput, estop)}}","b":"Axis:{{axis}}","c":"$slot://s1/m1/panel/do:red","d":"$slot://s1/m1/panel/do:red"}""",
            json);
        // The unresolved placeholder appears twice in the JSON but is listed once.
        Assert.Equal(["$slot://s1/m1/panel/do:red"], unresolved);
    }
}
