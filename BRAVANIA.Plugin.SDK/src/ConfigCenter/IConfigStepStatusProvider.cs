using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>
/// Optional step-statuses contract — additive, no breakage.
/// A plugin that gathers many sub-step statuses in one place (e.g. Comm's per-channel
/// scan) implements this on its home-page provider so the directory's
/// Aggregate(step + substeps) entry can read each <c>comm.{id}</c> status
/// without re-scanning.
/// </summary>
public interface IConfigStepStatusProvider
{
    /// <summary>Raw step ids this provider can report on (e.g. comm.T1, comm.T3).</summary>
    IReadOnlyCollection<string> StepIds { get; }

    /// <summary>Returns the normalized status for one raw step id.</summary>
    ConfigStepStatusResult GetStatus(string stepId);
}
