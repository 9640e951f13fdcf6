/*
 * Declares the contract a plugin uses to add a node to the hardware-configuration tree, plus two
 * delegate-backed providers: one for hardware pages and one for maintenance pages. Each provider
 * pairs a definition object with a factory. The definition answers every identity and ordering
 * property on each read, and the factory builds the WPF view. CreateView runs the factory on its
 * first call and returns that same element afterwards, so a page keeps its state between visits.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace BRAVANIA.Plugin.SDK
{
    /// <summary>
    /// 硬件配置页面提供器接口。
    /// 用于在“系统选项 -> 硬件配置”树动态注入节点。
    /// </summary>
    public interface IHardwareSettingViewProvider
    {
        string HardwareSettingId { get; }
        string DisplayName { get; }
        string Category { get; }
        string Icon { get; }
        int Order { get; }
        /// <summary>
        /// Default interface member: an implementer that does not override it reports an empty
        /// array, never null.
        /// </summary>
        IReadOnlyCollection<string> IndustryPackIds => Array.Empty<string>();
        FrameworkElement CreateView();
    }

    public sealed class DelegateHardwareSettingViewProvider : IHardwareSettingViewProvider
    {
        private readonly HardwareSettingViewDefinition _definition;
        private readonly Func<FrameworkElement> _viewFactory;
        /// <summary>
        /// Null until the first successful CreateView, then holds the one element this provider
        /// hands out.
        /// </summary>
        private FrameworkElement _cachedView;

        public DelegateHardwareSettingViewProvider(HardwareSettingViewDefinition definition, Func<FrameworkElement> viewFactory)
        {
            // Both arguments are checked here so a missing definition or factory fails at
            // construction, not later when a property is read or the view is built.
            _definition = definition ?? throw new ArgumentNullException(nameof(definition));
            _viewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
        }

        public string HardwareSettingId => _definition.HardwareSettingId;
        public string DisplayName => _definition.DisplayName;
        public string Category => _definition.Category;
        public string Icon => _definition.Icon;
        public int Order => _definition.Order;
        public IReadOnlyCollection<string> IndustryPackIds => _definition.IndustryPackIds;

        public FrameworkElement CreateView()
        {
            // If the factory returns null, the field stays null and the factory runs again on the
            // next call.
            _cachedView ??= _viewFactory();
            return _cachedView;
        }
    }

    public sealed class DelegateMaintenanceSettingViewProvider : IMaintenanceSettingViewProvider
    {
        private readonly MaintenanceSettingViewDefinition _definition;
        private readonly Func<FrameworkElement> _viewFactory;
        private FrameworkElement _cachedView;

        public DelegateMaintenanceSettingViewProvider(MaintenanceSettingViewDefinition definition, Func<FrameworkElement> viewFactory)
        {
            _definition = definition ?? throw new ArgumentNullException(nameof(definition));
            _viewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
        }

        public string MaintenanceSettingId => _definition.MaintenanceSettingId;
        public string DisplayName => _definition.DisplayName;
        public string Category => _definition.Category;
        public string Icon => _definition.Icon;
        public int Order => _definition.Order;

        public FrameworkElement CreateView()
        {
            _cachedView ??= _viewFactory();
            return _cachedView;
        }
    }
}
