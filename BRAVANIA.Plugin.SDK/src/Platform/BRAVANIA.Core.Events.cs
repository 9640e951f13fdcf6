namespace BRAVANIA.Core.Events;

/// <summary>
/// 事件总线上发布的事件标记接口。
/// </summary>
public interface ISDMEvent
{
}

/// <summary>
/// 平台事件基类。
/// </summary>
public abstract class BRAVANIAEventBase : ISDMEvent
{
}
