/*
 * Event that carries the newly selected operation mode.
 */
using BRAVANIA.Core.Events;
using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 操作模式切换事件
/// </summary>
public sealed class OperationModeChangedEvent : BRAVANIAEventBase
{
    public OperationModeChangedEvent(OperationMode mode)
    {
        Mode = mode;
    }

    public OperationMode Mode { get; }
}
