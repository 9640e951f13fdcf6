/*
 * Returns binding option lists for Do, Di, Ai, Ao and axis entries, and for drivers of one type;
 * Invalidate is the only member that returns nothing.
 */
using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK;

public interface IPlatformBindingCatalog
{
    IReadOnlyList<PlatformBindingOption> GetDoOptions();

    IReadOnlyList<PlatformBindingOption> GetDiOptions();

    IReadOnlyList<PlatformBindingOption> GetAiOptions();

    IReadOnlyList<PlatformBindingOption> GetAoOptions();

    IReadOnlyList<PlatformBindingOption> GetAxisOptions();

    /// <summary>
    /// The other lists take no arguments; only driver options are narrowed by the driverType string
    /// the caller passes.
    /// </summary>
    IReadOnlyList<PlatformBindingOption> GetDriverOptions(string driverType);

    void Invalidate();
}
