using System.Threading;
using System.Threading.Tasks;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// Optional equipment-scoped production lifecycle hooks, owned by hardware interfaces.
/// Providers resume or cleanly complete their own work; generic resource mechanics remain in Core.
/// </summary>
public interface IEquipmentProductionLifecycle
{
    /// <summary>
    /// Resume only this provider's own work; generic resource mechanics stay in Core.
    /// </summary>
    Task ResumeAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Finish this provider's work cleanly and honour cancellation.
    /// </summary>
    Task CompleteAsync(CancellationToken cancellationToken);
}
