namespace BRAVANIA.Plugin.SDK.Settings;

/// <summary>
/// Coarse permission level that can view and edit a settings item.
/// </summary>
public enum SettingsAccessLevel
{
    /// <summary>
    /// Levels are ordered from least to most privileged, so numeric comparison, such as level &gt;=
    /// Engineer, gives the required minimum.
    /// </summary>
    Operator = 0,

    Technician = 1,

    Engineer = 2,

    Admin = 3
}

/// <summary>
/// Stable ID constants for the built-in settings sections. These are open string
/// constants, not closed enums, so plugin packages can declare their own section IDs
/// and only reference built-in ones from here.
/// </summary>
public static class SettingsSectionIds
{
    /// <summary>
    /// These IDs act as stable keys. Changing a value detaches plugins that reference the section
    /// by its string.
    /// </summary>
    public const string System = "System";

    public const string Device = "Device";

    public const string Process = "Process";

    public const string Safety = "Safety";
}
