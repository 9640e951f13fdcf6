using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>
/// UI-side request to open the configuration page for a target.
/// </summary>
public sealed class OpenConfigPageRequestEvent : BRAVANIAEventBase
{
    /// <summary>
    /// The source step ID is optional, so a page can be opened without knowing which step asked for
    /// it.
    /// </summary>
    public OpenConfigPageRequestEvent(ConfigPageTargetKind targetKind, string targetId, string? sourceStepId = null)
    {
        TargetKind = targetKind;
        TargetId = targetId;
        SourceStepId = sourceStepId;
    }

    public ConfigPageTargetKind TargetKind { get; }

    /// <summary>
    /// Read together with TargetKind, since the same ID string may name targets of different kinds.
    /// </summary>
    public string TargetId { get; }

    public string? SourceStepId { get; }
}
