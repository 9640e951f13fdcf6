/*
 * Decides whether a setting view is visible for the current operation mode.
 */
using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK.Settings;

/// <summary>
/// IsVisible compares enum values with &gt;=, so it depends on OperationMode values rising with
/// operator level.
/// </summary>
public static class SettingsOperationModeFilter
{
    /// <summary>
    /// 判断当前模式是否满足视图本身设定的最低操作员级别
    /// </summary>
    /// <param name="currentMode">当前操作员级别</param>
    /// <param name="minOperationMode">视图要求的最低操作员级别</param>
    public static bool IsVisible(OperationMode currentMode, OperationMode minOperationMode)
        => currentMode >= minOperationMode;
}
