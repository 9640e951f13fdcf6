using System.Collections.Generic;
using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// Creates functional slots for an equipment node. Providers stay in their own
/// domains and are consulted through the neutral SDK contract.
/// </summary>
public interface IFunctionalSlotProvider
{
    /// <summary>
    /// Ranks this provider among those consulted for the same equipment node.
    /// </summary>
    int Order { get; }

    /// <summary>
    /// Decide from the context alone, because providers stay within their own domains.
    /// </summary>
    bool CanCreateSlots(EquipmentNodeContext context);

    IReadOnlyList<FunctionalSlotOptions> CreateSlots(EquipmentNodeContext context);
}
