namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// Describes one flat equipment leaf unit type so the settings tree can offer it in the
/// add-unit menu without depending on the parser. Descriptors describe only the binding that
/// the corresponding parser owns; expanded units provide their own child binding providers.
/// </summary>
public interface IEquipmentUnitTypeDescriptor
{
    /// <summary>
    /// Unit type offered in the add-unit menu; describe only the binding its parser owns.
    /// </summary>
    string Kind { get; }

    string DisplayName { get; }

    string Icon { get; }

    int Order { get; }
}
