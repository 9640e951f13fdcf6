/*
 * Event raised after an industry pack's enabled state changes, carrying that pack's identifier.
 */
using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK.IndustryPack;

/// <summary>行业包启用状态变更后发布。</summary>
public sealed class IndustryPackChangedEvent : BRAVANIAEventBase
{
    public IndustryPackChangedEvent(string packId)
    {
        PackId = packId;
    }

    public string PackId { get; }
}
