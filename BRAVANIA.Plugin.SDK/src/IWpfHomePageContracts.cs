/*
 * Both contracts expose an Id, a Name and a Priority. One builds the main Window from an Autofac
 * ILifetimeScope, and the other returns a home-page FrameworkElement without being given a scope.
 */
using System.Windows;
using Autofac;

namespace BRAVANIA.Plugin.SDK;

public interface IWpfMainWindowProvider
{
    string Id { get; }
    string Name { get; }
    int Priority { get; }

    Window CreateMainWindow(ILifetimeScope scope);
}

public interface IWpfHomePageProvider
{
    string Id { get; }
    string Name { get; }
    int Priority { get; }

    /// <summary>工厂方法，将构建出的视图返回给前端容器。</summary>
    FrameworkElement CreateHomePage();
}
