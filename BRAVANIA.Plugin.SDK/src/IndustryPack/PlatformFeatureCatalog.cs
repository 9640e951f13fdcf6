/*
 * Defines a fixed catalog of platform features, each with localization keys, an icon, a sort order
 * and the plugin-id patterns it manages. MatchesPlugin asks whether a plugin id falls under a
 * feature by testing it against each pattern. A pattern ending in "*" matches by case-insensitive
 * prefix; any other pattern must equal the whole id, ignoring case.
 */
namespace BRAVANIA.Plugin.SDK.IndustryPack;

public sealed class PlatformFeatureDefinition
{
    public PlatformFeatureDefinition(
        string featureId,
        string nameKey,
        string descriptionKey,
        string icon,
        int order,
        params string[] managedPluginPatterns)
    {
        FeatureId = featureId;
        NameKey = nameKey;
        DescriptionKey = descriptionKey;
        Icon = icon;
        Order = order;
        ManagedPluginPatterns = managedPluginPatterns;
    }

    public string FeatureId { get; }

    public string NameKey { get; }

    public string DescriptionKey { get; }

    public string Icon { get; }

    public int Order { get; }

    public IReadOnlyList<string> ManagedPluginPatterns { get; }

    /// <summary>
    /// With no patterns, Any returns false, so the feature manages no plugin.
    /// </summary>
    public bool MatchesPlugin(string pluginId) =>
        ManagedPluginPatterns.Any(pattern => MatchesPattern(pluginId, pattern));

    private static bool MatchesPattern(string pluginId, string pattern)
    {
        // Only a trailing "*" is a wildcard, and everything before it is the prefix.
        // "Plugin.Motion.*" matches "plugin.motion.axis". "Plugin.Vision.Camera*" has no dot
        // before the star, so it also matches "Plugin.Vision.CameraHub".
        if (pattern.EndsWith("*", StringComparison.Ordinal))
        {
            var prefix = pattern[..^1];
            return pluginId.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        return string.Equals(pluginId, pattern, StringComparison.OrdinalIgnoreCase);
    }
}

public static class PlatformFeatureCatalog
{
    /// <summary>
    /// Built once when the type is first used. Order values run 10, 20, 30, leaving gaps between
    /// features. Vision and Motion each mix wildcard and exact patterns.
    /// </summary>
    public static IReadOnlyList<PlatformFeatureDefinition> Features { get; } =
    [
        new PlatformFeatureDefinition(
            "Vision",
            "IndustryPack.Feature.Vision",
            "IndustryPack.Feature.VisionDesc",
            "Camera",
            10,
            "Plugin.Vision.Camera*",
            "Plugin.Vision.Algorithm.*",
            "Plugin.Business.Vision"),

        new PlatformFeatureDefinition(
            "Trajectory",
            "IndustryPack.Feature.Trajectory",
            "IndustryPack.Feature.TrajectoryDesc",
            "Trajectory",
            20,
            "Plugin.Platform.Trajectory"),

        new PlatformFeatureDefinition(
            "Motion",
            "IndustryPack.Feature.Motion",
            "IndustryPack.Feature.MotionDesc",
            "Motion",
            30,
            "Plugin.Platform.Motion",
            "Plugin.Business.Motion",
            "Plugin.Motion.*"),
    ];
}
