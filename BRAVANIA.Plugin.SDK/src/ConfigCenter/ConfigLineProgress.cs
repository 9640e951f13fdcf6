namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>
/// One-line configuration progress for a directory (or the single step when
/// <see cref="Total"/> is 1): how many steps are Ready / NotConfigured /
/// Issues + the rolled-up state. This is the single data source for the
/// page KPI strip AND the tree dots (counting
/// must never be computed twice or we get "tree says 2 done / page says
/// 1 done" again).
/// </summary>
/// <param name="Total">Number of keyed steps in the directory / the single step.</param>
/// <param name="Configured">Steps in <see cref="ConfigReadiness.Configured"/>.</param>
/// <param name="NotConfigured">Steps in <see cref="ConfigReadiness.NotConfigured"/>.</param>
/// <param name="IssueCount">Steps in <see cref="ConfigReadiness.HasIssues"/>.</param>
/// <param name="Rollup">
/// One-state rollup of all steps: any(HasIssues)&gt;any(NotConfigured)&gt;all(Configured).
/// Nav/resource steps (no step id) count toward pills only — they never poison the roll-up.
/// </param>
public sealed record ConfigLineProgress(int Total, int Configured, int NotConfigured, int IssueCount,
    ConfigReadiness Rollup);
