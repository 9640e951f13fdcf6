/*
 * Walks a namespace symbol outward through its containing namespaces, stopping at the global
 * namespace, and reports whether any segment is named exactly Abstractions or Contracts, so
 * A.Contracts.Sub qualifies.
 */
using Microsoft.CodeAnalysis;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>Abstractions/Contracts 命名空间判定（RexA001/RexA002 共用）。</summary>
internal static class ContractNamespace
{
    /// <summary>任一段命名空间名为 Abstractions 或 Contracts 即视为契约层（含子命名空间）。</summary>
    public static bool IsContract(INamespaceSymbol ns)
    {
        for (var cur = ns; cur is not null && !cur.IsGlobalNamespace; cur = cur.ContainingNamespace)
        {
            if (cur.Name == "Abstractions" || cur.Name == "Contracts")
            {
                return true;
            }
        }

        return false;
    }
}
