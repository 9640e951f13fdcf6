namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>How does the card get its content: SPA sections (hardware / system-setting) or a navigation-view page.</summary>
public enum ConfigPageTargetKind
{
    /// <summary>
    /// First member, so a default-initialized kind is NavigationView.
    /// </summary>
    NavigationView,
    SystemSetting,
    HardwareSetting,
}
