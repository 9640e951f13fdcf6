/*
 * Defines how a plugin contributes a navigable WPF view to the main window, and adds a layered set
 * of base classes for it. WpfPluginViewProviderBase supplies defaults for the optional properties
 * and builds the view once through CreateViewCore, then caches it. On activation it starts loading
 * the view's data context when that context is IAsyncActivatable and not yet loaded.
 * SimpleWpfPluginViewProviderBase seals every identity property to read from a definition object,
 * leaving only CreateViewCore to subclasses. DelegateWpfPluginViewProvider fills that in with a
 * factory and swaps the activation hooks for optional callbacks.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace BRAVANIA.Plugin.SDK
{
    /// <summary>
    /// 插件 WPF 视图提供器接口
    /// 插件通过实现此接口来提供可导航的 WPF 视图（如曲线显示、数据图表等）
    /// 视图将集成到 MainWindow 的导航系统中
    /// </summary>
    public interface IWpfPluginViewProvider
    {
        /// <summary>
        /// 视图唯一标识（用于导航）
        /// </summary>
        string ViewId { get; }

        /// <summary>
        /// 视图显示名称（侧边栏按钮文字）
        /// </summary>
        string ViewName { get; }

        /// <summary>
        /// 视图描述（可选）
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 视图图标（WPF PackIcon Kind 名称，如 "ChartLine", "Database"）
        /// </summary>
        string Icon { get; }

        /// <summary>
        /// 显示顺序（越小越靠前）
        /// </summary>
        int Order { get; }

        /// <summary>
        /// 视图分类（用于侧边栏分类显示）
        /// </summary>
        string Category { get; }

        /// <summary>
        /// 是否在导航菜单中显示（可用于隐藏某些内部视图）
        /// </summary>
        bool ShowInNavigation { get; }

        /// <summary>
        /// 该视图绑定的行业包ID列表；为空表示通用。
        /// </summary>
        IReadOnlyCollection<string> IndustryPackIds => Array.Empty<string>();

        /// <summary>
        /// 创建视图实例
        /// 每次导航到该视图时调用此方法获取 View
        /// </summary>
        FrameworkElement CreateView();

        /// <summary>
        /// 视图激活时调用（可选，用于初始化或刷新数据）
        /// </summary>
        void OnActivated();

        /// <summary>
        /// 视图停用时调用（可选）
        /// </summary>
        void OnDeactivated();
    }

    /// <summary>
    /// WPF 视图提供器基类
    /// 插件可继承此类简化实现
    /// </summary>
    public abstract class WpfPluginViewProviderBase : IWpfPluginViewProvider
    {
        /// <summary>
        /// Shared by CreateView and OnActivated: before CreateView has produced a view, OnActivated
        /// finds null here and does nothing.
        /// </summary>
        private FrameworkElement _cachedView;

        public abstract string ViewId { get; }
        public abstract string ViewName { get; }
        protected abstract FrameworkElement CreateViewCore();

        public virtual string Description => string.Empty;
        public virtual string Icon => "Package";
        public virtual int Order => 100;
        /// <summary>
        /// The same key as ViewCategories.General, so unclassified views fall into the general
        /// group.
        /// </summary>
        public virtual string Category => "ViewCategory.General";
        public virtual bool ShowInNavigation => true;
        public virtual IReadOnlyCollection<string> IndustryPackIds => Array.Empty<string>();

        /// <summary>
        /// Not virtual: subclasses customise creation only through CreateViewCore, which therefore
        /// runs once unless it returns null.
        /// </summary>
        public FrameworkElement CreateView()
        {
            _cachedView ??= CreateViewCore();
            return _cachedView;
        }

        public virtual void OnActivated()
        {
            // Loading starts only when the data context implements IAsyncActivatable and reports
            // IsLoaded false. The task is discarded, so activation returns without waiting for the
            // load.
            if (_cachedView?.DataContext is IAsyncActivatable activatable && !activatable.IsLoaded)
                _ = activatable.LoadAsync();
        }
        public virtual void OnDeactivated() { }
    }

    /// <summary>
    /// 基于元数据定义的视图提供器基类
    /// 将类型身份信息 (Id/Name/Icon等) 与实例行为 (CreateViewCore) 分离
    /// 插件只需提供定义参数并实现 CreateViewCore，无需重复声明类型信息
    /// </summary>
    public abstract class SimpleWpfPluginViewProviderBase : WpfPluginViewProviderBase
    {
        private readonly PluginViewDefinition _definition;

        protected SimpleWpfPluginViewProviderBase(PluginViewDefinition definition)
        {
            // Checked up front because every sealed property below reads the definition.
            _definition = definition ?? throw new ArgumentNullException(nameof(definition));
        }

        /// <summary>
        /// Sealed so a derived provider cannot report an identity that differs from its definition.
        /// </summary>
        public sealed override string ViewId => _definition.ViewId;
        public sealed override string ViewName => _definition.ViewName;
        public sealed override string Description => _definition.Description;
        public sealed override string Icon => _definition.Icon;
        public sealed override int Order => _definition.Order;
        public sealed override string Category => _definition.Category;
        public sealed override bool ShowInNavigation => _definition.ShowInNavigation;
        public sealed override IReadOnlyCollection<string> IndustryPackIds => _definition.IndustryPackIds;
    }

    /// <summary>
    /// 委托实现的视图提供器
    /// 用于简化插件内部的注册
    /// </summary>
    public sealed class DelegateWpfPluginViewProvider : SimpleWpfPluginViewProviderBase
    {
        private readonly Func<FrameworkElement> _viewFactory;
        private readonly Action _onActivated;
        private readonly Action _onDeactivated;

        public DelegateWpfPluginViewProvider(
            PluginViewDefinition definition,
            Func<FrameworkElement> viewFactory,
            Action onActivated = null,
            Action onDeactivated = null)
            : base(definition)
        {
            // Only the factory is required; the two callbacks may be null.
            _viewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
            _onActivated = onActivated;
            _onDeactivated = onDeactivated;
        }

        /// <summary>
        /// Reached only through the base CreateView, so the factory's element is cached like any
        /// other view.
        /// </summary>
        protected override FrameworkElement CreateViewCore() => _viewFactory();

        /// <summary>
        /// Replaces the base behaviour completely. No IAsyncActivatable load is started for this
        /// provider; only the callback runs, and a null callback makes activation a no-op.
        /// </summary>
        public override void OnActivated() => _onActivated?.Invoke();
        public override void OnDeactivated() => _onDeactivated?.Invoke();
    }
}
