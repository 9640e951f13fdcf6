/*
 * A work order, and an event that publishes the current work order. The event may carry null.
 */
using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK;

// ==================== 工单 ====================

public sealed class WorkOrder
{
    /// <summary>
    /// Required at construction. MaterialLoaded is the only property that can change afterwards.
    /// </summary>
    public required string WorkOrderId { get; init; }
    public string ProductName { get; init; } = string.Empty;
    public string ShiftName { get; init; } = string.Empty;
    public string StationName { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to the local time when the object is created.
    /// </summary>
    public DateTime CreatedTime { get; init; } = DateTime.Now;
    public bool MaterialLoaded { get; set; }
}

public sealed class WorkOrderChangedEvent : BRAVANIAEventBase
{
    public WorkOrderChangedEvent(WorkOrder? workOrder)
    {
        WorkOrder = workOrder;
    }

    /// <summary>
    /// Subscribers must handle a null value.
    /// </summary>
    public WorkOrder? WorkOrder { get; }
}
