/*
 * Per-robot catalog of named points, each stored as an array of doubles. It also lists configured
 * robots, reports the joint count expected per robot, creates and deletes robots, and gives the
 * config path holding a robot's points.
 */
using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK.Robot;

public interface IRobotPointCatalogService
{
    IReadOnlyDictionary<string, double[]> GetPoints(string robotName);
    int GetExpectedJointCount(string robotName);
    bool ContainsPoint(string robotName, string pointName);
    IReadOnlyList<string> GetPointNames(string robotName);
    IReadOnlyList<string> GetConfiguredRobotNames();
    /// <summary>
    /// Stores only a robot's point names; SavePointJoints writes the jointsDeg values for a single
    /// named point.
    /// </summary>
    void SaveDeclaredPointNames(string robotName, IReadOnlyList<string> pointNames);
    void SavePointJoints(string robotName, string pointName, IReadOnlyList<double> jointsDeg);
    void DeletePoint(string robotName, string pointName);
    void CreateRobot(string robotName);
    void DeleteRobot(string robotName);
    string GetPointsConfigPath(string robotName);
}
