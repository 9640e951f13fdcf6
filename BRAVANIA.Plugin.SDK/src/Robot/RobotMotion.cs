/*
 * Immutable command records name the target robot and the motion, pick or place to perform, and
 * RobotOperationResult reports how an operation ended.
 */
namespace BRAVANIA.Plugin.SDK.Robot;

public sealed record RobotMoveCommand(
    string RobotName,
    string PointName,
    int ToolNumber,
    int WorkpieceNumber,
    int SpeedPercent,
    string MotionType);

public sealed record RobotPointCommand(
    string RobotName,
    int PointIndex,
    double X,
    double Y,
    double Angle);

public sealed record RobotPickCommand(
    string RobotName,
    string PickPoint,
    double LiftHeight);

public sealed record RobotPlaceCommand(
    string RobotName,
    string PlacePoint,
    double DropHeight);

public sealed class RobotOperationResult
{
    public bool Success { get; init; }
    public string? ErrorMessage { get; init; }
    public object? Output { get; init; }

    /// <summary>
    /// Ok leaves ErrorMessage null, and Output is an untyped object that callers must cast.
    /// </summary>
    public static RobotOperationResult Ok(object? output = null) => new() { Success = true, Output = output };
    /// <summary>
    /// Fail sets Success to false and leaves Output null.
    /// </summary>
    public static RobotOperationResult Fail(string errorMessage) => new() { Success = false, ErrorMessage = errorMessage };
}
