namespace BRAVANIA.Plugin.SDK.IndustryPack;

/// <summary>
/// Stable ID constants for plugin industry packages. Like
/// <see cref="Settings.SettingsSectionIds"/>, these are open string constants, not
/// closed enums — plugin packages declare and reference their own values. Only
/// built-in, cross-cutting values live here.
/// </summary>
public static class IndustryPackIds
{
    /// <summary>Baseline ID shared by every industry package.</summary>
    public const string General = "General";

    /// <summary>Example semiconductor PM equipment package.</summary>
    public const string Semiconductor = "Semiconductor";

    /// <summary>Example plasma-equipment package.</summary>
    public const string Plasma = "Plasma";
}

/// <summary>
/// Stable feature ID constants for plugin industry packages.
/// </summary>
public static class PlatformFeatureIds
{
    /// <summary>
    /// Like IndustryPackIds, these are open string constants. Renaming one breaks every package
    /// that references the old value.
    /// </summary>
    public const string Vision = "Vision";
    public const string Trajectory = "Trajectory";
    public const string Motion = "Motion";
}
