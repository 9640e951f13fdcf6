using System.Collections.Generic;
using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// Creates hardware slots owned by a non-start module. Providers stay in their own
/// domains and do not depend on settings editors; Process only publishes the context
/// through neutral SDK contracts.
/// </summary>
public interface IHardwareSlotProvider
{
    /// <summary>
    /// Ranks this provider among those creating slots for the same node.
    /// </summary>
    int Order { get; }

    /// <summary>
    /// Decide from the context alone; providers must not depend on settings editors.
    /// </summary>
    bool CanCreateSlots(EquipmentNodeContext context);

    IReadOnlyList<HardwareSlotOptions> CreateSlots(EquipmentNodeContext context);
}
