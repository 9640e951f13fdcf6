/*
 * Picks one home page provider for a machine type. A provider made for that machine type is tried
 * first, then a generic provider, then any provider. At each stage the lowest Priority wins.
 */
namespace BRAVANIA.Plugin.SDK;

public static class HomePageProviderSelector
{
    /// <summary>
    /// Example: A is a machine provider for "X" with priority 5, B is generic with priority 1, and
    /// C is a machine provider for "Y" with priority 0. Passing "x" returns A, passing "Z" returns
    /// B, and with B removed, passing "Z" returns C.
    /// </summary>
    public static IWpfHomePageProvider? Select(IEnumerable<IWpfHomePageProvider>? providers, string? machineTypeId)
    {
        if (providers == null)
        {
            return null;
        }

        // The input is materialized once so the three queries below do not enumerate the source
        // again.
        var providerList = providers.ToList();
        if (providerList.Count == 0)
        {
            return null;
        }

        // If machineTypeId is null, empty or whitespace, the typed stage is skipped entirely.
        if (!string.IsNullOrWhiteSpace(machineTypeId))
        {
            var typedProvider = providerList
                .OfType<IMachineWpfHomePageProvider>()
                .Where(provider => string.Equals(provider.MachineTypeId, machineTypeId, StringComparison.OrdinalIgnoreCase))
                .OrderBy(provider => provider.Priority)
                .FirstOrDefault();
            if (typedProvider != null)
            {
                return typedProvider;
            }
        }

        var genericProvider = providerList
            .Where(provider => provider is not IMachineWpfHomePageProvider)
            .OrderBy(provider => provider.Priority)
            .FirstOrDefault();
        if (genericProvider != null)
        {
            return genericProvider;
        }

        // This is reached only when every provider is machine-specific and none matched, so a
        // provider for another machine type is returned.
        return providerList.OrderBy(provider => provider.Priority).FirstOrDefault();
    }
}
