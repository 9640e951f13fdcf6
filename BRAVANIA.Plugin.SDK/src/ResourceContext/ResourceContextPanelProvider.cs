/*
 * Defines the request and result records for a resource's right-click panel, and an interface
 * whose implementations accept resources through CanHandle and build a WPF panel for them.
 */
using System.Windows;
using BRAVANIA.Core.Resources;

namespace BRAVANIA.Plugin.SDK.ResourceContext;

/// <summary>资源右键可展开面板请求。Source 由宿主传入。</summary>
public sealed record ResourceContextPanelRequest(ResourceRef Resource, string DisplayName, object? Source = null);

/// <summary>资源右键打开的面板内容。可承载任意 WPF 视图。</summary>
public sealed record ResourceContextPanelDescriptor(string Title, FrameworkElement Content, double Width = 980, double Height = 720);

/// <summary>资源语义右键面板提供者。行业包只实现领域展示，UI 壳保持通用。</summary>
public interface IResourceContextPanelProvider
{
    /// <summary>
    /// Implementations that don't override this report 100.
    /// </summary>
    int Order => 100;
    bool CanHandle(ResourceRef resource);
    ResourceContextPanelDescriptor CreatePanel(ResourceContextPanelRequest request);
}
