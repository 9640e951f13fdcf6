using System.Windows;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// v3.4 "按台面配置": the empty-catalog placeholder for the per-station navigation pane — the
/// CONFIGURABLE subset currently being MaintenanceSettings supplies at every station (station membership is in-app:
/// a section reads the platform's current station via the station context). no identifiers/store handles change.
/// No Export tag: provider registration in the host composition root.
/// </summary>
public interface IMaintenanceSettingViewProvider
{
    /// <summary>Provider ID, e.g. "UserSetting.Security".</summary>
    string MaintenanceSettingId { get; }
    /// <summary>
    /// Navigation-pane text only; sectioning comes from Category and sorting from Order.
    /// </summary>
    string DisplayName { get; }
    /// <summary>
    /// Page section it belongs to, one of <see cref="MaintenanceSettingCategories"/> — the SAME IA as
    /// the catalog (&#9881; = maintenance). &#9888; Hard Rule: this is the ONLY legal section seam for a
    /// MaintenanceSetting page (no second channel, no pane/host second surface, no layout ban-list
    /// branch); the section bodies come from the mounted DESCRIPTOR (SectionSpecs), and
    /// enumerable pages declare ITEM descriptors so a search hit can jump to the exact control.
    /// </summary>
    string Category { get; }
    /// <summary>Navigation-pane Symbol name, e.g. "EarTag" / "Shield".</summary>
    string Icon { get; }
    /// <summary>Ascending order within the same Category.</summary>
    int Order { get; }

    /// <summary>
    /// The view reads the current station from the station context at run time. One provider
    /// therefore serves every station, and no identifiers or store handles change per station.
    /// </summary>
    FrameworkElement CreateView();
}
