/*
 * Checks how ConfigLineAggregator rolls a list of step statuses into one ConfigLineProgress: any
 * issues take precedence, and all steps configured gives Configured, otherwise NotConfigured.
 */
using BRAVANIA.Plugin.SDK.ConfigCenter;

namespace BRAVANIA.Tests.Sdk;

public class ConfigCenterTests
{
    [Fact]
    public void Aggregate_RollsUpIssuesFirst_ThenAllConfigured_ElseNotConfigured()
    {
        var empty = ConfigLineAggregator.Aggregate([]);
        // An empty list yields all zeros and NotConfigured, not Configured.
        Assert.Equal(new ConfigLineProgress(0, 0, 0, 0, ConfigReadiness.NotConfigured), empty);

        var mixed = ConfigLineAggregator.Aggregate(
        [
            ConfigStepStatusResult.Configured("a", itemCount: 3),
            ConfigStepStatusResult.NotConfigured("b"),
            ConfigStepStatusResult.HasIssues("c", issueCount: 2),
        ]);
        // The expected fields are 3 items (only "a" has items), 1 configured, 1 not configured and
        // 1 with issues; a single step with issues makes the whole line HasIssues.
        Assert.Equal(new ConfigLineProgress(3, 1, 1, 1, ConfigReadiness.HasIssues), mixed);

        var partly = ConfigLineAggregator.Aggregate([ConfigStepStatusResult.Configured("a"), ConfigStepStatusResult.NotConfigured("b")]);
        Assert.Equal(ConfigReadiness.NotConfigured, partly.Rollup);

        var done = ConfigLineAggregator.Aggregate([ConfigStepStatusResult.Configured("a"), ConfigStepStatusResult.Configured("b")]);
        Assert.Equal(new ConfigLineProgress(2, 2, 0, 0, ConfigReadiness.Configured), done);
    }
}
