/*
 * Types for asking the host whether an operation command may run. An OperationContext of source,
 * equipment state and mode comes from CreateLocal or IOperationContextProvider. It goes with the
 * command to IOperationPolicyService.CanExecute, which answers with an OperationDecision.
 */
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// 操作员级别，按权限由低到高排列。
/// </summary>
public enum OperationMode
{
    /// <summary>
    /// Operator is 0, so it is the default mode.
    /// </summary>
    Operator,
    Engineer,
}

/// <summary>
/// 设备能力命令（装载、启动、复位等）。
/// </summary>
public enum OperationCommand
{
    Load,
    Start,
    Reset,
}

/// <summary>
/// 命令来源。
/// </summary>
public enum CommandSource
{
    Local,
}

public enum OperationDecisionReasonCode
{
    Allowed,
    PolicyEvaluationFailed,
}

/// <summary>
/// 操作策略判断结果。
/// </summary>
public sealed record OperationDecision(bool IsAllowed, OperationDecisionReasonCode ReasonCode, string Message)
{
    /// <summary>
    /// IsAllowed comes from which factory is called; the reason code and the message are stored as
    /// given.
    /// </summary>
    public static OperationDecision Allow(OperationDecisionReasonCode reasonCode, string message) => new(true, reasonCode, message);

    public static OperationDecision Deny(OperationDecisionReasonCode reasonCode, string message) => new(false, reasonCode, message);
}

/// <summary>
/// 操作策略判断的上下文。
/// </summary>
public sealed record OperationContext(CommandSource Source, EquipmentState State, OperationMode Mode)
{
    /// <summary>本地来源的上下文。</summary>
    public static OperationContext CreateLocal(EquipmentState state, OperationMode mode) => new(CommandSource.Local, state, mode);
}

/// <summary>
/// 操作策略服务（宿主实现）。
/// </summary>
public interface IOperationPolicyService
{
    OperationDecision CanExecute(OperationCommand command, OperationContext context);
}

/// <summary>
/// 操作上下文提供器（宿主实现）。
/// </summary>
public interface IOperationContextProvider
{
    OperationContext Create(CommandSource source);
}
