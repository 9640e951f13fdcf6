/*
 * Shared string ids for configuration steps, so that pages referring to one step use the same
 * value. Member names and values do not always match: Point holds "Point.Config" and Flow holds
 * "Flow.Editor.Wpf". Anything that compares ids sees the string value, not the member name.
 */
namespace BRAVANIA.Plugin.SDK.ConfigCenter;

/// <summary>跨页面引用的稳定步骤 ID。</summary>
public static class ConfigStepIds
{
    public const string IndustryPack = "IndustryPack";
    public const string MachineType = "MachineType";

    /// <summary>存储与路径（系统设置）—— L3.1 的首个具体页面。</summary>
    public const string StoragePaths = "StoragePaths";

    /// <summary>插件管理（系统设置下的动态叶节点）。</summary>
    public const string PluginManagement = "PluginManagement";
    /// <summary>
    /// From here on the ids are dotted strings, but IndustryPack, MachineType, StoragePaths and
    /// PluginManagement above are bare words, so code must not assume every step id contains a dot.
    /// </summary>
    public const string Localization = "Localization.Resources";
    public const string Communication = "Comm.ChannelConfig";
    public const string UserManagement = "Security.UserManagement";
    public const string MotionCard = "Motion.CardConfig";
    public const string IoMonitor = "Motion.IOMonitor";
    public const string Equipment = "Platform.Equipment";
    public const string Point = "Point.Config";
    public const string MonitorRule = "Monitor.RuleConfig";
    public const string Alarm = "Alarm.Settings";
    public const string SafeShutdown = "Recipe.SafeShutdown";
    public const string SafetyBypass = "Motion.SafetyBypass";
    public const string RecipeConfig = "Recipe.ConfigEditor";
    public const string Recipe = "Platform.Recipe";
    public const string Trajectory = "Trajectory.Templates";
    public const string Flow = "Flow.Editor.Wpf";
    public const string ProcessDebug = "Process.Debug";
}
