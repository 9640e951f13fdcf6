namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>Result of evaluating one config-wizard step: its readiness, item and issue counts,
/// and an optional summary text key with a fallback.</summary>
/// <param name="StepId">Stable identifier of the step.</param>
public sealed record ConfigStepStatusResult(
    string StepId,
    ConfigReadiness Readiness,
    int ItemCount,
    int IssueCount,
    string? SummaryKey,
    string? SummaryFallback)
{
    /// <summary>Step has nothing configured yet — first-run state.</summary>
    public static ConfigStepStatusResult NotConfigured(
        string stepId, string? summaryKey = null, string? fallback = null)
        => new(stepId, ConfigReadiness.NotConfigured, 0, 0, summaryKey, fallback);

    /// <summary>Step has a usable configuration; <paramref name="itemCount"/> carries whatever
    /// the step displays as its item count (maps loaded, points per map, etc.) so the display
    /// can render it without the plugin formatting text.</summary>
    public static ConfigStepStatusResult Configured(
        string stepId, int itemCount = 0, string? summaryKey = null, string? fallback = null)
        => new(stepId, ConfigReadiness.Configured, itemCount, 0, summaryKey, fallback);

    /// <summary>Step has a config but with <paramref name="issueCount"/> validation issues —
    /// orphan references, alias collisions, missing slots.</summary>
    public static ConfigStepStatusResult HasIssues(
        string stepId, int issueCount, int itemCount = 0, string? summaryKey = null, string? fallback = null)
        => new(stepId, ConfigReadiness.HasIssues, itemCount, issueCount, summaryKey, fallback);
}
