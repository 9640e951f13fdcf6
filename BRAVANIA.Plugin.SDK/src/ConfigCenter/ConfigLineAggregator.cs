namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>
/// Aggregates a set of step statuses into a unified progress snapshot.
/// </summary>
public static class ConfigLineAggregator
{
    /// <summary>
    /// Issues take precedence: a single HasIssues step makes the whole line HasIssues. Configured
    /// requires every step configured, and an empty collection reports NotConfigured.
    /// </summary>
    public static ConfigLineProgress Aggregate(IReadOnlyCollection<ConfigStepStatusResult> steps)
    {
        var total = steps.Count;
        var configured = steps.Count(s => s.Readiness == ConfigReadiness.Configured);
        var issues = steps.Count(s => s.Readiness == ConfigReadiness.HasIssues);
        // Anything neither Configured nor HasIssues counts as empty, e.g. 5 steps with 2
        // configured and 1 with issues gives 2 empty.
        var empty = total - configured - issues;

        var overall = issues > 0
            ? ConfigReadiness.HasIssues
            : total > 0 && configured == total
                ? ConfigReadiness.Configured
                : ConfigReadiness.NotConfigured;

        return new ConfigLineProgress(total, configured, empty, issues, overall);
    }
}
