/*
 * Immutable data describing robots: an endpoint pairs a robot name with an IP address and port,
 * and model info names a brand and model.
 */
namespace BRAVANIA.Plugin.SDK.Robot;

public sealed record RobotEndpoint(
    string RobotName,
    string IpAddress,
    int Port);

public sealed class RobotModelInfo
{
    public string Brand { get; init; } = string.Empty;
    public string Model { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public RobotExecutionMode DefaultMode { get; init; } = RobotExecutionMode.Webots;
    /// <summary>
    /// Defaults to false, so a model counts as unavailable unless set.
    /// </summary>
    public bool IsAvailable { get; init; }
    public string? UnavailableReason { get; init; }
}
