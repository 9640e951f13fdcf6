using System.Windows;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// One possible editor for a bindable unit of one equipment node. A module that wants
/// connection selection, authorization cards, bindless drivers, or other non-slot bindings
/// plugs its editor in here — the tree delegates the "is this my node?" question and the
/// editor takes over the whole right-hand Properties panel for that node. Implementations
/// read and write through <see cref="EquipmentNodeContext.Catalog"/>
/// (<see cref="IPlatformBindingCatalog"/>) and must not depend on hardware parsers.
/// </summary>
public interface IEquipmentUnitBindingEditorProvider
{
    /// <summary>Sort order when several editors claim the same node (lower first; first match wins).</summary>
    int Order { get; }

    /// <summary>
    /// Answers "is this my node?". The first provider in ascending Order that returns true takes
    /// over the whole Properties panel, so claim only nodes this editor can handle entirely.
    /// </summary>
    bool CanEdit(EquipmentNodeContext context);

    /// <summary>Fresh editor element for a node; the tree re-creates it (via <see cref="CanEdit"/> + this) when the selection switches between unit nodes, and calls <c>Dispose</c> on <see cref="System.IDisposable"/> suppliers before doing so.</summary>
    FrameworkElement CreateEditor(EquipmentNodeContext context);
}
