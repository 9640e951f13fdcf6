/*
 * Defines the settings groups of the main menu and a lookup by id. Each group carries a resource
 * key, icon, sort order and the minimum access level and operation mode it requires, and the
 * catalog is a fixed list of four groups.
 */
using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK.Settings;

/// <summary>
/// 메인 메뉴 설정 그룹 하나를 표현한다.
/// </summary>
public sealed class SettingsSection
{
    public string SectionId { get; init; } = string.Empty;
    public string NameKey { get; init; } = string.Empty;
    public string Icon { get; init; } = "Settings";
    /// <summary>
    /// Defaults to 0, which sorts ahead of the catalog's values of 10 to 40.
    /// </summary>
    public int Order { get; init; }
    /// <summary>접근할 수 있는 최소 권한 수준이다.</summary>
    public SettingsAccessLevel MinAccess { get; init; } = SettingsAccessLevel.Engineer;
    public OperationMode MinOperationMode { get; init; } = OperationMode.Operator;
}

/// <summary>
/// 메인 메뉴의 설정 그룹 목록을 제공한다.
/// </summary>
public static class SettingsSectionCatalog
{
    /// <summary>
    /// Every entry keeps the default MinOperationMode of Operator.
    /// </summary>
    public static IReadOnlyList<SettingsSection> Sections { get; } =
    [
        new SettingsSection { SectionId = "System", NameKey = "Main.Settings.Group.System", Icon = "Settings", Order = 10, MinAccess = SettingsAccessLevel.Engineer },
        new SettingsSection { SectionId = "Device", NameKey = "Main.Settings.Group.Device", Icon = "Factory", Order = 20, MinAccess = SettingsAccessLevel.Engineer },
        new SettingsSection { SectionId = "Process", NameKey = "Main.Settings.Group.Process", Icon = "Recipe", Order = 30, MinAccess = SettingsAccessLevel.Engineer },
        new SettingsSection { SectionId = "Safety", NameKey = "Main.Settings.Group.Safety", Icon = "Shield", Order = 40, MinAccess = SettingsAccessLevel.Engineer },
    ];

    public static SettingsSection? Find(string? sectionId)
    {
        // Null or blank ids return null without searching. Other ids must match exactly and with
        // the same case, so "system" finds nothing while "System" returns the first group.
        return string.IsNullOrWhiteSpace(sectionId)
            ? null
            : Sections.FirstOrDefault(s => s.SectionId == sectionId);
    }
}
