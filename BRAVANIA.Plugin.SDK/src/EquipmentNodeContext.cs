/*
 * Carries an equipment node's reference, unit kind, display name and binding source to plugin
 * code, plus an optional MarkDirty callback.
 */
using BRAVANIA.Equipment.Contracts;

namespace BRAVANIA.Plugin.SDK;

public sealed class EquipmentNodeContext
{
    public EquipmentNodeRef NodeRef { get; init; } = new(EquipmentNodeKind.Equipment);

    public string? UnitKind { get; init; }

    public string? DisplayName { get; init; }

    public object? BindingSource { get; init; }

    public Action? MarkDirty { get; init; }
}
