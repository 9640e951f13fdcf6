/*
 * Registers a setting view with Autofac as one singleton ISettingViewProvider. The view factory is
 * deferred and uses a lifetime scope captured when the provider is first resolved.
 */
using System;
using System.Windows;
using Autofac;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 设置视图Autofac扩展方法
/// </summary>
public static class SettingViewRegistrationExtensions
{
    /// <summary>
    /// 注册设置视图
    /// </summary>
    public static void RegisterSettingView(
        this ContainerBuilder builder,
        SettingViewDefinition definition,
        Func<IComponentContext, FrameworkElement> viewFactory)
    {
        builder.Register(ctx =>
        {
            // The resolve-time ctx must not be used after this resolve, so the scope is captured
            // for the view factory.
            var capturedCtx = ctx.Resolve<ILifetimeScope>();
            return new DelegateSettingViewProvider(
                definition,
                () => viewFactory(capturedCtx));
        })
        .As<ISettingViewProvider>()
        .SingleInstance();
    }
}
