/*
 * Checks that module and point templates produce fresh model objects. Each CreateModule call gives
 * a new id and copied slots, and a component type with a built-in functional slot gains that slot
 * unless the component already declares one. CreatePoint carries the template's category,
 * description and motion values onto the point.
 */
using BRAVANIA.Core.Models;
using BRAVANIA.Equipment.Config;
using BRAVANIA.Plugin.SDK;

namespace BRAVANIA.Tests.Sdk;

public class TemplateTests
{
    [Fact]
    public void ModuleTemplate_CreatesIndependentModules_WithBuiltInSlotsAndLastParameterDefault()
    {
        // The two component types differ only in case, and "speed" is defined twice, to test type
        // matching and which duplicate parameter wins.
        var template = new EquipmentModuleTemplate
        {
            TemplateId = "chamber",
            DefaultModuleKey = "chamber-1",
            Components =
            [
                new ComponentOptions
                {
                    Name = "gauge",
                    Type = "AnalogVacuumGauge",
                    HardwareSlots = [new HardwareSlotOptions { Id = Guid.NewGuid(), Key = "vacuum", Kind = HardwareSlotKind.AI, Required = true, BoundValue = "1" }],
                },
                new ComponentOptions
                {
                    Name = "gauge-2",
                    Type = "analogvacuumgauge",
                    FunctionalSlots = [new FunctionalSlotOptions { Key = "VACUUMGAUGE", Kind = FunctionalResourceKind.VacuumGauge }],
                },
            ],
            Parameters =
            [
                EquipmentModuleParameterTemplate.Create("speed", "速度", 12.5, unit: "mm/s"),
                EquipmentModuleParameterTemplate.Create("speed", "速度", 20.0),
            ],
        };

        var first = template.CreateModule();
        var second = template.CreateModule();

        // Each call yields a module with its own id.
        Assert.NotEqual(first.Id, second.Id);
        Assert.Equal(("chamber-1", "chamber"), (first.Key, first.TemplateId));
        // For the duplicate key "speed", the later value 20.0 replaces 12.5.
        Assert.Equal(20.0, first.Parameters["speed"].GetDouble());
        // Create derives ValueType "Double" from the 12.5 argument and keeps the unit.
        Assert.Equal(("Double", "mm/s"), (template.Parameters[0].ValueType, template.Parameters[0].Unit));

        var slot = Assert.Single(first.Components[0].HardwareSlots);
        Assert.Equal((template.Components[0].HardwareSlots[0].Id, "vacuum", "1"), (slot.Id, slot.Key, slot.BoundValue));
        // The slot keeps the template's id but is a separate object, so setting the module's bound
        // value to "9" leaves the template at "1".
        slot.BoundValue = "9";
        Assert.Equal("1", template.Components[0].HardwareSlots[0].BoundValue);

        var builtIn = Assert.Single(first.Components[0].FunctionalSlots);
        // The AnalogVacuumGauge type gains a built-in "vacuumGauge" slot named after the
        // component, and it is added only to the created module, not to the template.
        Assert.Equal(("vacuumGauge", "gauge", FunctionalResourceKind.VacuumGauge), (builtIn.Key, builtIn.Name, builtIn.Kind));
        Assert.Empty(template.Components[0].FunctionalSlots);
        // The second component already declares a VacuumGauge slot, so its type, matched
        // regardless of case, adds no second one.
        Assert.Equal("VACUUMGAUGE", Assert.Single(first.Components[1].FunctionalSlots).Key);
    }

    [Fact]
    public void PointTemplate_CopiesCategoryDescriptionAndMotion()
    {
        var point = new EquipmentPointTemplate
        {
            Name = "Load", Description = "上料位", Category = (PointCategory)2,
            SpeedMmPerSec = 80, AccelerationMmPerSec2 = 40, DecelerationMmPerSec2 = 30,
        }.CreatePoint();

        // Speed, acceleration and deceleration carry over as doubles, and category 2 passes
        // through unchanged.
        Assert.Equal(((PointCategory)2, "上料位", 80d, 40d, 30d), (point.Category, point.Description, point.Speed, point.Acceleration, point.Deceleration));
    }
}
