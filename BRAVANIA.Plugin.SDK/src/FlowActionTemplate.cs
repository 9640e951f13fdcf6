/*
 * Describes a flow action template, optionally linked to a module template id, whose factory
 * builds a FlowDefinition from a Guid.
 */
using BRAVANIA.Flow.Models;

namespace BRAVANIA.Plugin.SDK;

public sealed class FlowActionTemplate
{
    public string TemplateId { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public string? ModuleTemplateId { get; init; }

    /// <summary>
    /// If left unset, the factory throws InvalidOperationException when called.
    /// </summary>
    public Func<Guid, FlowDefinition> CreateFlow { get; init; } =
        _ => throw new InvalidOperationException("动作流程模板未配置创建函数。");
}
