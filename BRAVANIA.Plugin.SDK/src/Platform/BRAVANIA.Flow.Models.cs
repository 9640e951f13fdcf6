namespace BRAVANIA.Flow.Models;

/// <summary>
/// Flow 项目（节点图集合）。
/// </summary>
public sealed class FlowProject
{
}

/// <summary>
/// 单个 Flow 流程定义。
/// </summary>
public sealed class FlowDefinition
{
}
