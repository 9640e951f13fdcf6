/*
 * Builds the description of a hardware setting view and registers it with Autofac. The definition
 * holds the view's id, display name, category, icon, order and industry pack ids. The extension
 * method pairs that definition with a view factory inside one singleton
 * IHardwareSettingViewProvider. The factory does not run when the view is registered; it is stored
 * as a delegate and runs only when that delegate is called.
 */
using System;
using System.Windows;
using Autofac;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 硬件配置视图定义
/// </summary>
public sealed class HardwareSettingViewDefinition
{
    /// <summary>
    /// 硬件配置视图ID
    /// </summary>
    public string HardwareSettingId { get; set; } = string.Empty;

    /// <summary>
    /// 显示名称
    /// </summary>
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// 分类
    /// </summary>
    public string Category { get; set; } = "Peripheral";

    /// <summary>
    /// 图标
    /// </summary>
    public string Icon { get; set; } = "Settings";

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int Order { get; set; } = 100;

    /// <summary>
    /// 适用于的行业包ID列表
    /// </summary>
    public IReadOnlyCollection<string> IndustryPackIds { get; set; } = Array.Empty<string>();
}

/// <summary>
/// 硬件配置Autofac扩展方法
/// </summary>
public static class HardwareSettingViewRegistrationExtensions
{
    /// <summary>
    /// 注册硬件配置视图
    /// </summary>
    public static void RegisterHardwareSettingView(
        this ContainerBuilder builder,
        HardwareSettingViewDefinition definition,
        Func<IComponentContext, FrameworkElement> viewFactory)
    {
        // SingleInstance means this lambda runs once, on the first resolve of the provider, and
        // every later resolve returns that same provider.
        builder.Register(ctx =>
        {
            // The ctx passed to a registration lambda may only be used during the current resolve,
            // so an ILifetimeScope is resolved and captured here for the deferred factory to use
            // later.
            var capturedCtx = ctx.Resolve<ILifetimeScope>();
            return new DelegateHardwareSettingViewProvider(
                definition,
                () => viewFactory(capturedCtx));
        })
        .As<IHardwareSettingViewProvider>()
        .SingleInstance();
    }
}
