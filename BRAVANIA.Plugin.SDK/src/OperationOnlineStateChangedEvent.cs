/*
 * Event that reports a change in online state and records which component published it. It
 * implements ISDMEvent directly and fills in its own id and time.
 */
using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 联机状态变化事件 — 发布到 BRAVANIAEventBus，供所有订阅方消费。
/// </summary>
public sealed class OperationOnlineStateChangedEvent : ISDMEvent
{
    /// <summary>
    /// Each instance gets a fresh id at construction.
    /// </summary>
    public Guid EventId { get; } = Guid.NewGuid();
    /// <summary>
    /// The local time with its offset, taken when the event object is created.
    /// </summary>
    public DateTimeOffset Timestamp { get; } = DateTimeOffset.Now;

    /// <summary>
    /// 发布来源
    /// </summary>
    public string Source { get; }

    /// <summary>
    /// IsOnline is true for every state except Offline.
    /// </summary>
    public OperationOnlineState State { get; }

    /// <summary>
    /// 兼容布尔语义。
    /// </summary>
    public bool IsOnline => State != OperationOnlineState.Offline;

    public OperationOnlineStateChangedEvent(OperationOnlineState state, string source)
    {
        State = state;
        Source = source;
    }
}
