namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>
/// 机械臂运行状态快照（不可变数据）。
/// </summary>
public sealed record RobotStatusSnapshot(
    bool IsConnected,
    bool IsBusy,
    bool HasAlarm,
    string? AlarmMessage,
    bool IsEmergencyStopped,
    bool GripperClosed,
    string? CurrentPoint,
    IReadOnlyList<double> JointsDeg)
{
    /// <summary>断开连接时的默认状态。</summary>
    public static RobotStatusSnapshot Disconnected { get; } = new(
        IsConnected: false,
        IsBusy: false,
        HasAlarm: false,
        AlarmMessage: null,
        IsEmergencyStopped: false,
        GripperClosed: false,
        CurrentPoint: null,
        JointsDeg: Array.Empty<double>());
}
