/*
 * Event that carries a production lot, which may be null.
 */
using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK;

public sealed class LotProgressChangedEvent : BRAVANIAEventBase
{
    public LotProgressChangedEvent(ProductionLot? lot)
    {
        Lot = lot;
    }

    public ProductionLot? Lot { get; }
}
