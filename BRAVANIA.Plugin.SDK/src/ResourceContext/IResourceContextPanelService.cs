/*
 * Opens a context panel for a ResourceRef; CanOpen lets callers check first.
 */
using System.Windows;
using BRAVANIA.Core.Resources;

namespace BRAVANIA.Plugin.SDK.ResourceContext;

public interface IResourceContextPanelService
{
    bool CanOpen(ResourceRef resource);
    bool Open(ResourceRef resource, Window owner = null, object source = null);
}
