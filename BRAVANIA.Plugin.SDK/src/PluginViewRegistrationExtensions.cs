/*
 * Registers WPF plugin views with Autofac, with or without activation and deactivation callbacks.
 * Each overload wraps the definition, the view factory and any callbacks in one singleton
 * IWpfPluginViewProvider. All delegates are bound to a lifetime scope captured when the provider
 * is first resolved.
 */
using System;
using System.Windows;
using Autofac;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 插件视图Autofac扩展方法
/// </summary>
public static class PluginViewRegistrationExtensions
{
    /// <summary>
    /// 注册WPF插件视图 - 使用传入的ILifetimeScope
    /// </summary>
    public static void RegisterWpfPluginView(
        this ContainerBuilder builder,
        PluginViewDefinition definition,
        Func<IComponentContext, FrameworkElement> viewFactory)
    {
        // This overload gives the provider null for both lifecycle callbacks.
        builder.Register(ctx =>
        {
            // The resolve-time ctx is valid only during this resolve, so the lifetime scope is
            // kept for the delegates that run later.
            var capturedCtx = ctx.Resolve<ILifetimeScope>();
            return new DelegateWpfPluginViewProvider(
                definition,
                () => viewFactory(capturedCtx),
                null,
                null);
        })
        .As<IWpfPluginViewProvider>()
        .SingleInstance();
    }

    /// <summary>
    /// 注册WPF插件视图 - 带生命周期回调
    /// </summary>
    public static void RegisterWpfPluginView(
        this ContainerBuilder builder,
        PluginViewDefinition definition,
        Func<IComponentContext, FrameworkElement> viewFactory,
        Action<IComponentContext> onActivated,
        Action<IComponentContext> onDeactivated)
    {
        builder.Register(ctx =>
        {
            var capturedCtx = ctx.Resolve<ILifetimeScope>();
            // Both callbacks are wrapped so they receive the same captured scope as the view
            // factory.
            return new DelegateWpfPluginViewProvider(
                definition,
                () => viewFactory(capturedCtx),
                () => onActivated(capturedCtx),
                () => onDeactivated(capturedCtx));
        })
        .As<IWpfPluginViewProvider>()
        .SingleInstance();
    }
}
