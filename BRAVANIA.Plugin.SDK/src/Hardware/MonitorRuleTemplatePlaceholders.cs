using System.Text.RegularExpressions;
using BRAVANIA.Core.Resources;
using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// Resolves physical-asset placeholders that monitor packages embed inside rule JSON.
///
/// <para>Monitor-rule templates reference physical ports by placeholder path
/// (e.g. <c>"$slot://machine-a/stage-1/chamber-1/axis:axis.z"</c>); this class resolves them
/// against the package's equipment tree into the canonical resource reference of the matching
/// hardware slot. Placeholders that cannot be resolved are left intact and reported back,
/// never silently backfilled.</para>
/// </summary>
public static partial class MonitorRuleTemplatePlaceholders
{
    [GeneratedRegex(
        "\\$slot://(?<station>[^/\"]+)/(?<module>[^/\"]+)/(?<component>[^/\"]+)/(?<kind>di|do|ai|ao|axis|tcp):(?<slot>[^\"\\\\]+)",
        RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex PlaceholderPattern();

    /// <summary>
    /// Replaces every resolvable placeholder in <paramref name="templateJson"/> with the
    /// canonical <see cref="ResourceRef"/> of the matching hardware slot. Placeholders the
    /// <paramref name="equipment"/> tree cannot satisfy are left untouched and their verbatim
    /// token is recorded once in <paramref name="unresolved"/>.
    /// </summary>
    public static string Resolve(
        string templateJson,
        EquipmentOptions equipment,
        out IReadOnlyList<string> unresolved)
    {
        ArgumentNullException.ThrowIfNull(templateJson);
        ArgumentNullException.ThrowIfNull(equipment);

        var missing = new List<string>();
        var resolved = PlaceholderPattern().Replace(templateJson, match =>
        {
            if (TryResolveSlot(
                    equipment,
                    match.Groups["station"].Value,
                    match.Groups["module"].Value,
                    match.Groups["component"].Value,
                    match.Groups["kind"].Value,
                    match.Groups["slot"].Value,
                    out var reference))
            {
                return reference.ToString();
            }

            // Ordinal comparison, so a placeholder repeated in the template is reported once, but
            // spellings differing only in case are listed separately.
            if (!missing.Contains(match.Value, StringComparer.Ordinal))
            {
                missing.Add(match.Value);
            }

            // Returning the match unchanged leaves the unresolved token verbatim in the output.
            return match.Value;
        });

        unresolved = missing;
        return resolved;
    }

    private static bool TryResolveSlot(
        EquipmentOptions equipment,
        string stationKey,
        string moduleKey,
        string componentName,
        string kindToken,
        string slotKey,
        out ResourceRef reference)
    {
        reference = default;
        if (!TryMapKind(kindToken, out var slotKind, out var resourceKind))
        {
            return false;
        }

        // Repeated station, module or component keys are all searched; slots from every match are
        // pooled, and tree order decides which one wins.
        var candidates = equipment.Stations
            .Where(station => KeyEquals(station.Key, stationKey))
            .SelectMany(station => station.Modules)
            .Where(module => KeyEquals(module.Key, moduleKey))
            .SelectMany(module => module.Components)
            .Where(component => KeyEquals(component.Name, componentName))
            .SelectMany(component => component.HardwareSlots)
            .Where(candidate => candidate.Kind == slotKind)
            .ToList();

        // An exact slot key is preferred; otherwise the key is tried with the enum name as prefix,
        // so "z" under kind axis also matches "Axis_z".
        var slot = candidates.FirstOrDefault(candidate => KeyEquals(candidate.Key, slotKey))
            ?? candidates.FirstOrDefault(candidate => KeyEquals(candidate.Key, $"{slotKind}_{slotKey}"));
        // A slot without an assigned Id cannot form a reference, so it counts as unresolved.
        if (slot is null || slot.Id == Guid.Empty)
        {
            return false;
        }

        reference = new ResourceRef(resourceKind, slot.Id);
        return true;
    }

    /// <summary>
    /// Surrounding whitespace is ignored on both sides; a null key never matches.
    /// </summary>
    private static bool KeyEquals(string? left, string right)
        => string.Equals(left?.Trim(), right.Trim(), StringComparison.OrdinalIgnoreCase);

    private static bool TryMapKind(
        string kindToken,
        out HardwareSlotKind slotKind,
        out ResourceKind resourceKind)
    {
        // Lower-cased because the pattern matches the kind case-insensitively, so "DI" arrives as
        // written.
        switch (kindToken.ToLowerInvariant())
        {
            case "di":
                slotKind = HardwareSlotKind.DigitalInput;
                resourceKind = ResourceKind.DigitalInput;
                return true;
            case "do":
                slotKind = HardwareSlotKind.DigitalOutput;
                resourceKind = ResourceKind.DigitalOutput;
                return true;
            case "ai":
                slotKind = HardwareSlotKind.AnalogInput;
                resourceKind = ResourceKind.AnalogInput;
                return true;
            case "ao":
                slotKind = HardwareSlotKind.AnalogOutput;
                resourceKind = ResourceKind.AnalogOutput;
                return true;
            case "axis":
                slotKind = HardwareSlotKind.Axis;
                resourceKind = ResourceKind.Axis;
                return true;
            case "tcp":
                slotKind = HardwareSlotKind.TcpEndpoint;
                resourceKind = ResourceKind.TcpEndpoint;
                return true;
            default:
                slotKind = default;
                resourceKind = default;
                return false;
        }
    }
}
