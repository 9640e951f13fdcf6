namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>
/// 机器人连接配置服务。
/// 把单连接参数（TCP：IP、端口）收口到可 DI 的契约后面。
/// 与 runtime 的 <c>IRobotConnectionService</c> 严格区分：这里只管连接参数配置。
/// </summary>
public interface IRobotConnectionProfileService
{
    /// <summary>读取机器人连接配置。</summary>
    RobotConnectionProfile GetProfile(string robotName);

    /// <summary>持久化机器人连接配置。</summary>
    void SaveProfile(RobotConnectionProfile profile);
}
