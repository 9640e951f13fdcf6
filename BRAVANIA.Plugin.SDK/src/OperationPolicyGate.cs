/*
 * A single check point that asks an operation policy whether a command may run. It builds the
 * operation context, passes the command to the policy service and turns any exception into a deny
 * decision.
 */
using System;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 操作策略统一入口。装载、启动、复位等设备能力执行前，应先通过该入口取得操作策略判断。
/// </summary>
public static class OperationPolicyGate
{
    public static OperationDecision Evaluate(
        IOperationPolicyService? policyService,
        IOperationContextProvider? contextProvider,
        OperationCommand command,
        CommandSource source = CommandSource.Local)
    {
        // Without a policy service every command is allowed.
        if (policyService is null)
        {
            return OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。");
        }

        try
        {
            // If there is no context provider, or Create returns null, a local context in the
            // Ready state and Operator mode is used.
            var context = contextProvider?.Create(source) ?? OperationContext.CreateLocal(EquipmentState.Ready, OperationMode.Operator);

            return policyService.CanExecute(command, context);
        }
        catch (Exception ex)
        {
            // An exception from Create or from CanExecute gives a deny decision whose message
            // contains the exception's text.
            return OperationDecision.Deny(OperationDecisionReasonCode.PolicyEvaluationFailed, $"操作策略评估失败，按拒绝处理：{ex.Message}");
        }
    }
}
