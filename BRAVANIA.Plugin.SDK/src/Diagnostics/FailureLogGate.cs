using System.Collections.Concurrent;

namespace BRAVANIA.Plugin.SDK.Diagnostics;

/// <summary>Exception-signature based gate for repeating polling failures. The first failure
/// and every signature change are logged; a repeat of the same signature is counted silently
/// until the next success calls <see cref="Recovered"/>.</summary>
public sealed class FailureLogGate
{
    private readonly ConcurrentDictionary<string, State> _states = new(StringComparer.Ordinal);

    /// <summary>Whether this call should emit a Warning.</summary>
    public bool ShouldLog(string signature, string key = "")
    {
        // A null key shares the empty-key state; each key keeps its own failure run.
        var state = _states.GetOrAdd(key ?? string.Empty, _ => new State());
        // Locking the per-key state keeps the three fields consistent between concurrent callers.
        lock (state)
        {
            // A changed signature logs again and resets the count, so Recovered only reports
            // repeats of the latest signature.
            if (!state.Failing || !string.Equals(state.Signature, signature, StringComparison.Ordinal))
            {
                state.Failing = true;
                state.Signature = signature;
                state.Suppressed = 0;
                return true;
            }

            state.Suppressed++;
            return false;
        }
    }

    /// <summary>Clears the active signature and reports how many identical failures were
    /// suppressed. Returns false when there was no active failure to recover from.</summary>
    public bool Recovered(out int suppressedCount, string key = "")
    {
        suppressedCount = 0;
        // A key that never failed has no state, and none is created here.
        if (!_states.TryGetValue(key ?? string.Empty, out var state))
            return false;

        lock (state)
        {
            if (!state.Failing)
                return false;

            suppressedCount = state.Suppressed;
            state.Failing = false;
            state.Signature = null;
            state.Suppressed = 0;
            return true;
        }
    }

    private sealed class State
    {
        public bool Failing;
        public string? Signature;
        public int Suppressed;
    }
}
