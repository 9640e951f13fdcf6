using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// Each contributing plugin exposes its flow action templates through one provider.
/// </summary>
public interface IFlowActionTemplateProvider
{
    /// <summary>
    /// Tells template sources apart when several providers contribute.
    /// </summary>
    string ProviderName { get; }
    /// <summary>
    /// Read-only so callers consume templates without altering the provider's set.
    /// </summary>
    IReadOnlyList<FlowActionTemplate> GetTemplates();
}

/// <summary>硬件设置面板选择器（宿主实现）—— 跳转到 hardwareSettingId 对应的可见硬件设置面板节。</summary>
public interface IHardwareSectionSelector
{
    /// <summary>选中（可见时）对应硬件设置面板节。</summary>
    void SelectSection(string hardwareSettingId);
}

/// <summary>
/// "What is this host?" contract — lives in neutral SDK so the
/// lint allow-list in <c>ProductionBinaryArchitectureLint</c> only needs one neutral type.
/// Each host wpf model implements this with its OWN home-page provider type.
/// </summary>
public interface IMachineWpfHomePageProvider : IWpfHomePageProvider
{
    /// <summary>Home machine-type id this activator serves.</summary>
    string MachineTypeId { get; }
}
