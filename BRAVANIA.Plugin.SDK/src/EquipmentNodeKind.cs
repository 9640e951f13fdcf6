namespace BRAVANIA.Plugin.SDK;

/// <summary>Level of a node in the equipment tree.</summary>
public enum EquipmentNodeKind
{
    /// <summary>
    /// Declared from top level down; Equipment is ordinal 0 and the default.
    /// </summary>
    Equipment,
    Module,
    Unit,
}
