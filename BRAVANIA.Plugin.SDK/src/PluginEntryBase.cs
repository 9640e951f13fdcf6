using Autofac;
using Autofac.Core;
using BRAVANIA.Core.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BRAVANIA.Plugin.SDK
{
    /// <summary>
    /// 插件入口基类 - 简化插件开发的模板类
    /// 基于 Autofac Module
    /// 插件只需继承此类并重写 Metadata 和 ConfigureContainer 即可实现插件入口逻辑
    /// </summary>
    public abstract class PluginEntryBase : Module, IPluginEntry, IDisposable
    {
        /// <summary>
        /// 插件元数据（子类必须实现）
        /// </summary>
        public abstract PluginMetadata Metadata { get; }

        /// <summary>
        /// 插件 DI 作用域（由框架在 InitializeAsync 时注入）
        /// </summary>
        protected ILifetimeScope Scope { get; private set; }

        /// <summary>
        /// 日志服务（可选依赖，未注册时为 null）
        /// </summary>
        protected ILogService Logger { get; private set; }

        /// <summary>
        /// Autofac Module 加载入口 - 委托给 ConfigureContainer
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // Autofac calls Load when the module is registered, before InitializeAsync. Scope and
            // Logger are still null inside ConfigureContainer.
            ConfigureContainer(builder);
        }

        /// <summary>
        /// 配置容器注册（子类重写）
        /// </summary>
        public virtual void ConfigureContainer(ContainerBuilder builder)
        {
        }

        /// <summary>
        /// IPluginEntry 方法 - 桥接到 OnInitializedAsync
        /// 注意：此方法在 ConfigureContainer 之后被调用，Scope 此时可用
        /// </summary>
        public Task InitializeAsync(ILifetimeScope scope, CancellationToken ct)
        {
            // Assigned before OnInitializedAsync runs, so overrides can rely on Scope and Logger.
            Scope = scope;
            // ResolveOptional returns null when ILogService is not registered, so callers must
            // null-check Logger.
            Logger = scope.ResolveOptional<ILogService>();
            // The subclass task is returned directly. Its faults and cancellation reach the caller
            // unchanged.
            return OnInitializedAsync(scope, ct);
        }

        /// <summary>
        /// 初始化后的自定义逻辑（子类可选重写）
        /// Scope 和 Logger 已可用
        /// </summary>
        protected virtual Task OnInitializedAsync(ILifetimeScope scope, CancellationToken ct)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// IPluginEntry 生命周期方法 - 默认空实现
        /// 基类已实现 IPluginEntry 接口，子类无需重复声明
        /// </summary>
        public virtual Task StartAsync(CancellationToken ct) => Task.CompletedTask;
        public virtual Task OnApplicationReadyAsync(CancellationToken ct) => Task.CompletedTask;
        public virtual Task StopAsync(CancellationToken ct) => Task.CompletedTask;

        /// <summary>
        /// 释放资源 - 子类可重写进行清理
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
