/*
 * String constants for the Category that an IMaintenanceSettingViewProvider reports. Providers
 * that return the same constant are placed in the same section of the maintenance settings page.
 */
namespace BRAVANIA.Plugin.SDK;

/// <summary>维护设置页面节 <see cref="IMaintenanceSettingViewProvider.Category"/> 的分类常量。</summary>
public static class MaintenanceSettingCategories
{
    public const string SignalTower = "SignalTower";
    public const string Motion = "Motion";
    public const string IO = "IO";
    public const string Process = "Process";
    public const string Automation = "Automation";
    public const string Data = "Data";
    public const string System = "System";
    public const string General = "General";
}
