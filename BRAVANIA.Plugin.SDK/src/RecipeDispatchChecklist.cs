/*
 * A checklist for a recipe dispatch, made of steps. Each step has a kind, a state, a detail and an
 * update time. By default a checklist starts with four steps in a fixed order, and it answers
 * whether all steps passed or any step failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 配方下发的一个检查步骤。
/// </summary>
public sealed class RecipeDispatchStep
{
    public required RecipeDispatchStepKind Kind { get; init; }
    public RecipeDispatchStepState State { get; set; }
    public string Detail { get; set; } = string.Empty;
    /// <summary>
    /// Set when the step is created. Changing State does not update it.
    /// </summary>
    public DateTime UpdatedTime { get; set; } = DateTime.Now;
}

/// <summary>
/// 配方下发过程的全流程检查清单快照。
/// 把一次下发拆成若干可追溯的检查步骤（下发 → 参数校验 → 版本一致性 → 物料槽绑定）。
/// </summary>
public sealed class RecipeDispatchChecklist
{
    /// <summary>被下发的配方名称。</summary>
    public string RecipeName { get; set; } = string.Empty;

    /// <summary>下发来源（如工位 / 操作人）。</summary>
    public string DispatchedBy { get; set; } = string.Empty;

    /// <summary>检查步骤（顺序固定：下发 / 参数校验 / 版本一致性 / 物料槽绑定）。</summary>
    public IReadOnlyList<RecipeDispatchStep> Steps { get; init; } = CreateDefaultSteps();

    /// <summary>所有步骤是否通过。</summary>
    public bool AllPassed => Steps.All(s => s.State == RecipeDispatchStepState.Passed);

    /// <summary>是否存在失败步骤。</summary>
    public bool HasFailed => Steps.Any(s => s.State == RecipeDispatchStepState.Failed);

    /// <summary>
    /// Throws InvalidOperationException if no step has that kind. If several do, the first one is
    /// returned.
    /// </summary>
    public RecipeDispatchStep Get(RecipeDispatchStepKind kind) => Steps.First(s => s.Kind == kind);

    /// <summary>
    /// Each call builds new step objects, so two checklists never share step instances. Every step
    /// starts with its state's default value.
    /// </summary>
    public static IReadOnlyList<RecipeDispatchStep> CreateDefaultSteps() =>
        [
            new RecipeDispatchStep { Kind = RecipeDispatchStepKind.Dispatch },
            new RecipeDispatchStep { Kind = RecipeDispatchStepKind.ParameterValidation },
            new RecipeDispatchStep { Kind = RecipeDispatchStepKind.VersionConsistency },
            new RecipeDispatchStep { Kind = RecipeDispatchStepKind.MaterialBinding },
        ];
}
