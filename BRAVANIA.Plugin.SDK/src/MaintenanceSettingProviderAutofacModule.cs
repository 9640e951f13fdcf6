/*
 * Describes a maintenance setting view and registers it with Autofac. The extension method wraps
 * the definition and a view factory into one singleton IMaintenanceSettingViewProvider. The
 * factory runs later, through a delegate, with a lifetime scope captured when the provider is
 * created.
 */
using System;
using System.Windows;
using Autofac;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 维护配置视图定义
/// </summary>
public sealed class MaintenanceSettingViewDefinition
{
    /// <summary>
    /// 维护配置视图ID
    /// </summary>
    public string MaintenanceSettingId { get; set; } = string.Empty;

    /// <summary>
    /// 显示名称
    /// </summary>
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// 分类
    /// </summary>
    public string Category { get; set; } = "General";

    /// <summary>
    /// 图标
    /// </summary>
    public string Icon { get; set; } = "Settings";

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int Order { get; set; } = 100;
}

/// <summary>
/// 维护配置Autofac扩展方法
/// </summary>
public static class MaintenanceSettingViewRegistrationExtensions
{
    /// <summary>
    /// 注册维护配置视图
    /// </summary>
    public static void RegisterMaintenanceSettingView(
        this ContainerBuilder builder,
        MaintenanceSettingViewDefinition definition,
        Func<IComponentContext, FrameworkElement> viewFactory)
    {
        // The lambda runs on the first resolve only, because SingleInstance keeps the provider it
        // returns.
        builder.Register(ctx =>
        {
            // The resolve-time ctx cannot be used after this resolve finishes, so the lifetime
            // scope is captured instead for later view creation.
            var capturedCtx = ctx.Resolve<ILifetimeScope>();
            return new DelegateMaintenanceSettingViewProvider(
                definition,
                () => viewFactory(capturedCtx));
        })
        .As<IMaintenanceSettingViewProvider>()
        .SingleInstance();
    }
}
