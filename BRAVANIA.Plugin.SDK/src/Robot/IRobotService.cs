/*
 * Asynchronous robot runtime contract covering connection, moves, pick and place, point sending,
 * homing, gripper control and status reads. Every action resolves to a RobotOperationResult, while
 * GetStatusAsync resolves to a RobotStatusSnapshot.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>
/// 机器人运行时服务。
/// 把机器人连接、运动、抓放、回原点与状态查询收口到可注入的服务契约后面；
/// 每个操作都携带 <see cref="RobotExecutionMode"/>。
/// </summary>
public interface IRobotService
{
    /// <summary>
    /// ConnectAsync is the only member that takes a RobotEndpoint; the others identify a robot by
    /// name or through a command object.
    /// </summary>
    Task<RobotOperationResult> ConnectAsync(RobotEndpoint endpoint, RobotExecutionMode mode, CancellationToken ct = default);
    Task<RobotOperationResult> DisconnectAsync(string robotName, RobotExecutionMode mode, CancellationToken ct = default);
    Task<RobotOperationResult> MoveToAsync(RobotMoveCommand command, RobotExecutionMode mode, CancellationToken ct = default);
    Task<RobotOperationResult> PickAsync(RobotPickCommand command, RobotExecutionMode mode, CancellationToken ct = default);
    Task<RobotOperationResult> PlaceAsync(RobotPlaceCommand command, RobotExecutionMode mode, CancellationToken ct = default);
    Task<RobotOperationResult> SendPointAsync(RobotPointCommand command, RobotExecutionMode mode, CancellationToken ct = default);
    /// <summary>
    /// speedPercent is a plain int, and the contract sets no range on it.
    /// </summary>
    Task<RobotOperationResult> GoHomeAsync(string robotName, int speedPercent, RobotExecutionMode mode, CancellationToken ct = default);
    Task<RobotOperationResult> SetGripperAsync(string robotName, bool closed, RobotExecutionMode mode, CancellationToken ct = default);
    /// <summary>
    /// When ct is omitted it defaults to CancellationToken.None, so the caller has no way to cancel
    /// the call through the token.
    /// </summary>
    Task<RobotStatusSnapshot> GetStatusAsync(string robotName, RobotExecutionMode mode, CancellationToken ct = default);
}
