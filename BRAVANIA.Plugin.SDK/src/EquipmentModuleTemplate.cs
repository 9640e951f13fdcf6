/*
 * Turns a module blueprint into a new ModuleOptions. CreateModule gives it a fresh Guid, the
 * default key and name, and the template id. It also adds a copy of every component template and
 * each parameter's default JSON value under its key. Components are rebuilt as new objects with
 * new slot lists and a new Extra dictionary, and analog vacuum gauge components then get a
 * built-in functional slot. Point templates become PointItem motion settings through CreatePoint,
 * and parameter templates are built by Create from a typed default value.
 */
using System.Text.Json;
using BRAVANIA.Core.Models;
using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Plugin.SDK;

public sealed class EquipmentModuleTemplate
{
    /// <summary>
    /// 模组模板唯一标识。
    /// </summary>
    public string TemplateId { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public string DefaultModuleKey { get; init; } = "Module";

    public string DefaultModuleName { get; init; } = "新模组";

    public IReadOnlyList<ComponentOptions> Components { get; init; } = Array.Empty<ComponentOptions>();

    public IReadOnlyList<EquipmentPointTemplate> Points { get; init; } = Array.Empty<EquipmentPointTemplate>();

    public IReadOnlyList<EquipmentModuleParameterTemplate> Parameters { get; init; } = Array.Empty<EquipmentModuleParameterTemplate>();

    public ModuleOptions CreateModule()
    {
        var module = new ModuleOptions
        {
            Id = Guid.NewGuid(),
            Key = DefaultModuleKey,
            Name = DefaultModuleName,
            TemplateId = TemplateId,
            Components = CloneComponents(Components)
        };

        foreach (var parameter in Parameters)
        {
            // Writing through the indexer means a later parameter with the same key replaces the
            // earlier default rather than throwing.
            module.Parameters[parameter.Key] = parameter.DefaultValue;
        }

        return module;
    }

    private static List<ComponentOptions> CloneComponents(IEnumerable<ComponentOptions> components)
    {
        var result = new List<ComponentOptions>();
        foreach (var component in components)
        {
            var clone = new ComponentOptions
            {
                Name = component.Name,
                Type = component.Type,
                HardwareSlots = CloneSlots(component.HardwareSlots),
                FunctionalSlots = CloneFunctionalSlots(component.FunctionalSlots),
                Extra = new Dictionary<string, JsonElement>(component.Extra, StringComparer.OrdinalIgnoreCase)
            };
            // Runs on the clone after its functional slots are copied, so the built-in slot is
            // ensured in the module's own list, not the template's.
            EnsureBuiltInFunctionalSlots(clone);
            result.Add(clone);
        }
        return result;
    }

    private static List<HardwareSlotOptions> CloneSlots(IEnumerable<HardwareSlotOptions> slots)
    {
        var result = new List<HardwareSlotOptions>();
        foreach (var slot in slots)
        {
            result.Add(ComponentHardwareSlots.Clone(slot));
        }

        return result;
    }

    private static List<FunctionalSlotOptions> CloneFunctionalSlots(IEnumerable<FunctionalSlotOptions> slots)
    {
        var result = new List<FunctionalSlotOptions>();
        foreach (var slot in slots)
        {
            result.Add(ComponentFunctionalSlots.Clone(slot));
        }

        return result;
    }

    private static void EnsureBuiltInFunctionalSlots(ComponentOptions component)
    {
        // The type is matched ignoring case, and any other type keeps only its copied slots.
        if (string.Equals(component.Type, "AnalogVacuumGauge", StringComparison.OrdinalIgnoreCase))
        {
            ComponentFunctionalSlots.EnsureTemplateSlots(component, new[]
            {
                new FunctionalSlotOptions
                {
                    // The slot name falls back to "VacuumGauge" when the component name is null or
                    // whitespace.
                    Key = "vacuumGauge",
                    Name = string.IsNullOrWhiteSpace(component.Name) ? "VacuumGauge" : component.Name,
                    Kind = FunctionalResourceKind.VacuumGauge,
                    Required = false
                }
            });
        }
    }
}

public sealed class EquipmentPointTemplate
{
    public string Name { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public bool Required { get; init; } = true;

    public PointCategory Category { get; init; }

    /// <summary>
    /// Defaults are 100 mm/s for speed and 50 mm/s² for both acceleration and deceleration.
    /// </summary>
    public double SpeedMmPerSec { get; init; } = 100.0;

    public double AccelerationMmPerSec2 { get; init; } = 50.0;

    public double DecelerationMmPerSec2 { get; init; } = 50.0;

    /// <summary>
    /// Copies the category, description and motion values, while Name and Required stay on the
    /// template and are not put on the point.
    /// </summary>
    public PointItem CreatePoint()
    {
        return new PointItem
        {
            Category = Category,
            Description = Description,
            Speed = SpeedMmPerSec,
            Acceleration = AccelerationMmPerSec2,
            Deceleration = DecelerationMmPerSec2
        };
    }
}

public sealed class EquipmentModuleParameterTemplate
{
    public string Key { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public string ValueType { get; init; } = "String";

    public string? Unit { get; init; }

    public bool Required { get; init; } = true;

    public JsonElement DefaultValue { get; init; }

    /// <summary>
    /// ValueType comes from the compile-time T: Create("speed", "Speed", 12.5) stores "Double" and
    /// a JSON number 12.5, while a value passed as object stores "Object".
    /// </summary>
    public static EquipmentModuleParameterTemplate Create<T>(
        string key,
        string displayName,
        T defaultValue,
        string? unit = null,
        bool required = true,
        string description = "")
    {
        return new EquipmentModuleParameterTemplate
        {
            Key = key,
            DisplayName = displayName,
            Description = description,
            ValueType = typeof(T).Name,
            Unit = unit,
            Required = required,
            DefaultValue = JsonSerializer.SerializeToElement(defaultValue)
        };
    }
}
