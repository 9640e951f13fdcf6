/*
 * Checks two diagnostics helpers. FailureLogGate lets the first occurrence of a failure signature
 * through for each key, suppresses repeats, and releases a key once Recovered is called.
 * EquipmentTopologyGenerationTracker, once bound to a service, reports each later swap of the
 * service's topology object exactly once. A small fake service whose topology can be replaced or
 * set to null drives the tracker.
 */
using BRAVANIA.Equipment.Abstractions;
using BRAVANIA.Equipment.Config;
using BRAVANIA.Plugin.SDK.Diagnostics;

namespace BRAVANIA.Tests.Sdk;

public class DiagnosticsTests
{
    [Fact]
    public void FailureLogGate_LogsFirstAndChangedSignatures_CountsRepeatsUntilRecovered()
    {
        var gate = new FailureLogGate();
        // Recovered is false before any failure has been logged.
        Assert.False(gate.Recovered(out _));

        Assert.True(gate.ShouldLog("timeout"));
        Assert.False(gate.ShouldLog("timeout"));
        Assert.False(gate.ShouldLog("timeout"));
        Assert.True(gate.ShouldLog("refused"));
        Assert.False(gate.ShouldLog("refused"));
        // The same signature under a different key is tracked separately, so it logs.
        Assert.True(gate.ShouldLog("timeout", key: "axis-2"));

        Assert.True(gate.Recovered(out var suppressed));
        Assert.Equal(1, suppressed);
        Assert.False(gate.Recovered(out _));
        // After Recovered, the default key logs "refused" again, while "axis-2" still suppresses
        // its repeat; Recovered without a key leaves other keys unchanged.
        Assert.True(gate.ShouldLog("refused"));
        Assert.False(gate.ShouldLog("timeout", key: "axis-2"));
    }

    private sealed class FakeEquipmentService : IEquipmentService
    {
        public EquipmentOptions? Topology = new();
        /// <summary>
        /// Setting Topology to null makes Current throw, which simulates a service that has not
        /// loaded.
        /// </summary>
        public EquipmentOptions Current => Topology ?? throw new InvalidOperationException("not loaded");
    }

    [Fact]
    public void TopologyTracker_ReportsEachReplacedTopologyOnce()
    {
        var service = new FakeEquipmentService();
        var tracker = new EquipmentTopologyGenerationTracker();
        // Binding records the current topology as the baseline, so the first check below finds no
        // replacement.
        tracker.BindCurrentGeneration(service);

        Assert.False(tracker.TryConsumeTopologyReplacement(service));
        service.Topology = new EquipmentOptions();
        // A new object counts as a replacement once; the next check is false again.
        Assert.True(tracker.TryConsumeTopologyReplacement(service));
        Assert.False(tracker.TryConsumeTopologyReplacement(service));

        service.Topology = null;
        // A throwing Current and a null service both yield false instead of an exception.
        Assert.False(tracker.TryConsumeTopologyReplacement(service));
        Assert.False(tracker.TryConsumeTopologyReplacement(null!));
    }
}
