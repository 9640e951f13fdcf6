using BRAVANIA.Core.Config.Options;

namespace BRAVANIA.Core.Config;

/// <summary>
/// 声明配置类在配置树中的路径。
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ConfigPathAttribute(string path) : Attribute
{
    /// <summary>配置路径，如 "IndustryPack"。</summary>
    public string Path { get; } = path;
}

/// <summary>
/// 机型配置服务（宿主实现）。
/// </summary>
public interface IMachineConfigService
{
    /// <summary>读取配置节；配置节不存在时返回 null。</summary>
    T? Bind<T>() where T : class;

    /// <summary>写回配置节。</summary>
    void Update<T>(T options) where T : class;
}

/// <summary>
/// 机型硬件配置提供器：为机型生成默认运动配置。
/// </summary>
public interface IMachineHardwareConfigProvider
{
    /// <summary>机型标识。</summary>
    string MachineTypeId { get; }

    /// <summary>机型显示名称。</summary>
    string MachineTypeName { get; }

    /// <summary>机型默认运动配置。</summary>
    MotionOptions? CreateDefaultMotionOptions();
}
