/*
 * Connection settings for one robot that cannot change once built; any property left unset
 * defaults to a virtual Webots robot named R1 on the loopback address.
 */
namespace BRAVANIA.Plugin.SDK.Robot;

public sealed class RobotConnectionProfile
{
    public string Host { get; init; } = "127.0.0.1";
    public int Port { get; init; } = 15070;
    public string RobotName { get; init; } = "R1";
    public RobotExecutionMode Mode { get; init; } = RobotExecutionMode.Webots;
    public string Brand { get; init; } = "Virtual";
    public string Model { get; init; } = "Webots6Axis";
}
