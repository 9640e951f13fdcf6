/*
 * Checks that TestMachine's declared channel lists drive three things: case-insensitive key
 * lookups, the generated motion card options, and the default config, template and equipment JSON
 * served through the provider interfaces. Every expected number traces back to the DI, DO, AI, AO,
 * axis and TCP lists declared in TestMachine.
 */
using BRAVANIA.Core.Config;
using BRAVANIA.Core.Enums;
using BRAVANIA.Flow.Abstractions;

namespace BRAVANIA.Tests.Sdk;

public class HardwareDefinitionTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test reads its own machine.
    /// </summary>
    private readonly TestMachine _machine = new();

    [Fact]
    public void KeyLookups_ResolveChannelsIgnoringCase_AndUnknownKeysThrowWithDeclaredKeys()
    {
        // "doorclosed" finds the declared "DoorClosed" at channel 7 and "z" finds axis key "Z" at
        // index 3, so key matching ignores case.
        Assert.Equal(7, _machine.DiChannel("doorclosed"));
        Assert.Equal(2, _machine.DoChannel("Beacon"));
        Assert.Equal(1, _machine.AiChannel("Vacuum"));
        Assert.Equal(0, _machine.AoChannel("FlowSet"));
        Assert.Equal(3, _machine.AxisIndex("z"));
        // "PLC" finds the TCP entry keyed "Plc", and the lookup returns its address, not its
        // description.
        Assert.Equal("127.0.0.1:502", _machine.TcpAddress("PLC"));

        // The error message is expected to carry the machine id and the declared DO keys in
        // declaration order, so a caller can see which keys exist.
        var error = Assert.Throws<KeyNotFoundException>(() => _machine.DoChannel("Buzzer"));
        Assert.Contains("M1", error.Message);
        Assert.Contains("RedLamp, Beacon", error.Message);
        Assert.Throws<KeyNotFoundException>(() => _machine.TcpAddress("Robot"));
    }

    [Fact]
    public void BuildMotionOptions_SizesByHighestChannel_FillsGapsAndKeepsDefaultsForUnsetHoming()
    {
        // Each count is the highest declared channel plus one: DI 7 gives 8, DO 2 gives 3, AI 1
        // gives 2, AO 0 gives 1, and axis index 3 gives 4 axes.
        var card = Assert.Single(_machine.BuildMotionOptions().Cards);

        Assert.Equal(("Simulate", "M1Card0", 0), (card.CardType, card.CardName, card.CardId));
        Assert.Equal((4, 8, 3, 2, 1), (card.AxisCount, card.DiCount, card.DoCount, card.AdCount, card.DaCount));
        // Axes 1 and 2 are not declared, so they get generated names, while axes 0 and 3 use their
        // display names.
        Assert.Equal(["X 轴", "Axis1", "Axis2", "Z 轴"], card.Axis.Select(a => a.Name));
        Assert.All(card.Axis, axis => Assert.True(axis.IsEnabled));
        Assert.Equal((1000d, 1, 0), (card.Axis[0].PulsePerMm, card.Axis[0].HomeMode, card.Axis[0].HomeDirection));
        // Z declares no HomeMode, so it keeps 0, while X carries its HomeMode of 1.
        Assert.Equal((2000d, 0, 0), (card.Axis[3].PulsePerMm, card.Axis[3].HomeMode, card.Axis[3].HomeDirection));

        // DI5 has no declaration, so its name is generated from the channel number.
        Assert.Equal("DI5", card.Di[5].Name);
        // A declared channel puts its display name in Name and "Key (DIn)" in Description.
        Assert.Equal(("门", "DoorClosed (DI7)", SignalPolarity.Normal), (card.Di[7].Name, card.Di[7].Description, card.Di[7].Polarity));
        Assert.Equal(["红灯", "DO1", "指示"], card.Do.Select(d => d.Name));
        Assert.Equal(("真空度", "Vacuum (AI1)"), (card.Ai[1].Name, card.Ai[1].Description));
    }

    [Fact]
    public void MachineDefinition_ServesDefaultConfigMotionAndEquipmentThroughProviderInterfaces()
    {
        var config = _machine.BuildDefaultConfig();
        Assert.Equal(7, config["IO:DI:DoorClosed"]);
        Assert.Equal("Z 轴", config["Axis:Z:Name"]);
        Assert.Equal(5d, config["Axis:Z:Lead"]);
        Assert.Equal(0, config["Axis:Z:HomeDirection"]);
        // Only axis fields that are set appear as config keys, so Z has no HomeMode entry and X
        // has no MicroStep entry.
        Assert.False(config.ContainsKey("Axis:Z:HomeMode"));
        Assert.False(config.ContainsKey("Axis:X:MicroStep"));
        Assert.Equal("127.0.0.1:502", config["Comm:TCP:Plc"]);

        IFlowProjectTemplateProvider template = _machine;
        Assert.Equal(("M1", "测试机", 100), (template.MachineTypeId, template.MachineTypeName, template.Order));
        // The additional key "io:di:startbutton" replaces "IO:DI:StartButton" regardless of case
        // (0 becomes 9), and only "Sensor:TimeoutMs" is new, so the count grows by exactly one.
        var withAdditional = template.GetDefaultConfig();
        Assert.Equal(9, withAdditional["IO:DI:StartButton"]);
        Assert.Equal(3000, withAdditional["Sensor:TimeoutMs"]);
        Assert.Equal(config.Count + 1, withAdditional.Count);

        // The JSON is expected to follow the DSL in BuildEquipmentOptions, where the DoorClosed
        // input binds to channel 7, written as a string.
        var json = template.GetDefaultEquipmentJson()!;
        Assert.Contains("\"stations\": [", json);
        Assert.Contains("\"boundValue\": \"7\"", json);

        IMachineHardwareConfigProvider hardware = _machine;
        Assert.Equal("M1", hardware.MachineTypeId);
        // The hardware provider reports the same card sizing as BuildMotionOptions, 8 DI channels.
        Assert.Equal(8, hardware.CreateDefaultMotionOptions()!.Cards[0].DiCount);
    }
}
