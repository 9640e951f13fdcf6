namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>
/// Execution mode of a robot driver instance.
/// </summary>
public enum RobotExecutionMode
{
    /// <summary>
    /// Values are explicit so a persisted or configured mode keeps its meaning if members are
    /// added.
    /// </summary>
    Real = 0,
    Simulation = 1,
    /// <summary>
    /// Webots is listed separately from Simulation.
    /// </summary>
    Webots = 2
}

/// <summary>
/// Supplies the robot models of one brand.
/// </summary>
public interface IRobotDriverFactory
{
    /// <summary>The brand this factory supplies models for.</summary>
    string Brand { get; }

    /// <summary>Every model this factory supplies.</summary>
    IReadOnlyList<RobotModelInfo> EnumerateModels();
}
