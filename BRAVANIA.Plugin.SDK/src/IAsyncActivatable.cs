using System.Threading.Tasks;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// Async activation contract — idempotent, never open on construction, awaited by the
/// host-orchestrated <c>KernelActivation.AllAwaitable</c> pass.
/// </summary>
public interface IAsyncActivatable
{
    /// <summary>
    /// Lets repeated activation passes skip an instance that is already loaded.
    /// </summary>
    bool IsLoaded { get; }
    Task LoadAsync();
}
