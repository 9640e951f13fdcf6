/*
 * Defines the contract by which a plugin adds a page to the system settings, plus a
 * delegate-backed implementation of it. Besides identity, name, icon, order and section, the
 * contract carries an optional localization key, an industry-pack binding and a minimum operation
 * mode. Each of these has a default, so simple implementers can omit them.
 * DelegateSettingViewProvider reads every property from its definition object and builds the view
 * through a factory, reusing the first non-null element it gets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BRAVANIA.Core.Abstractions;
using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK
{
    /// <summary>
    /// 设置页面提供器接口
    /// 插件通过实现此接口来添加自己的设置页面到系统设置中
    /// </summary>
    public interface ISettingViewProvider
    {
        /// <summary>
        /// 设置项唯一标识
        /// </summary>
        string SettingId { get; }

        /// <summary>
        /// 设置页面名称
        /// </summary>
        string SettingName { get; }

        /// <summary>
        /// 名称的本地化 key（用于多语言支持）
        /// 如果为空，使用 SettingName 作为显示名称
        /// </summary>
        string NameKey => null;

        /// <summary>
        /// 设置页面图标
        /// </summary>
        string Icon { get; }

        /// <summary>
        /// 显示顺序（越小越靠前）
        /// </summary>
        int Order { get; }

        /// <summary>
        /// 所属分类ID（硬件配置、工艺配置、参数设置等）
        /// </summary>
        string SectionId { get; }

        /// <summary>
        /// 该设置项绑定的行业包ID列表；为空表示通用。
        /// </summary>
        IReadOnlyCollection<string> IndustryPackIds => Array.Empty<string>();

        /// <summary>
        /// 该设置页的最低操作员等级（默认 Operator，即所有角色均可访问）
        /// 设为 Engineer 后，OperationLevel=Operator 的用户无法进入该页面
        /// </summary>
        OperationMode MinOperationMode => OperationMode.Operator;

        /// <summary>
        /// 创建设置页面视图
        /// </summary>
        FrameworkElement CreateSettingView();
    }

    /// <summary>
    /// 委托实现的设置页面提供器
    /// 用于简化插件内部的注册
    /// </summary>
    public sealed class DelegateSettingViewProvider : ISettingViewProvider
    {
        private readonly SettingViewDefinition _definition;
        private readonly Func<FrameworkElement> _viewFactory;
        /// <summary>
        /// Null until the first CreateSettingView call that yields a non-null element.
        /// </summary>
        private FrameworkElement _cachedView;

        public DelegateSettingViewProvider(SettingViewDefinition definition, Func<FrameworkElement> viewFactory)
        {
            // Guarded here because every property getter below dereferences the definition.
            _definition = definition ?? throw new ArgumentNullException(nameof(definition));
            _viewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
        }

        public string SettingId => _definition.SettingId;
        public string SettingName => _definition.SettingName;
        public string Icon => _definition.Icon;
        public int Order => _definition.Order;
        public string SectionId => _definition.SectionId;
        /// <summary>
        /// Replaces the interface default of null with whatever the definition holds; a null key
        /// there still means SettingName is shown.
        /// </summary>
        public string NameKey => _definition.NameKey;
        public IReadOnlyCollection<string> IndustryPackIds => _definition.IndustryPackIds;
        /// <summary>
        /// Taken from the definition instead of the interface's Operator default, so a definition
        /// can raise the level to Engineer and lock Operator users out.
        /// </summary>
        public OperationMode MinOperationMode => _definition.MinOperationMode;

        public FrameworkElement CreateSettingView()
        {
            // The same element is returned on every request, so the page is reused rather than
            // rebuilt; a null factory result is not cached.
            _cachedView ??= _viewFactory();
            return _cachedView;
        }
    }
}
