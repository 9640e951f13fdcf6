using Autofac;

namespace BRAVANIA.Core.Abstractions;

/// <summary>
/// 插件入口契约：宿主按 InitializeAsync → StartAsync → OnApplicationReadyAsync → StopAsync 驱动插件生命周期。
/// </summary>
public interface IPluginEntry
{
    /// <summary>插件元数据。</summary>
    PluginMetadata Metadata { get; }

    /// <summary>容器构建完成后调用，传入插件 DI 作用域。</summary>
    Task InitializeAsync(ILifetimeScope scope, CancellationToken ct);

    /// <summary>启动插件。</summary>
    Task StartAsync(CancellationToken ct);

    /// <summary>应用全部插件就绪后调用。</summary>
    Task OnApplicationReadyAsync(CancellationToken ct);

    /// <summary>停止插件。</summary>
    Task StopAsync(CancellationToken ct);
}

/// <summary>
/// 插件元数据（由插件入口提供）。
/// </summary>
public sealed class PluginMetadata
{
}

/// <summary>
/// 日志服务（宿主实现，插件可选解析）。
/// </summary>
public interface ILogService
{
}

/// <summary>
/// 安全服务（宿主实现）：服务方法执行前校验当前用户权限。
/// </summary>
public interface ISecurityService
{
    /// <summary>当前用户不具备 <paramref name="permissionCode"/> 权限时抛出异常。</summary>
    void EnsureHasPermission(string permissionCode);
}
