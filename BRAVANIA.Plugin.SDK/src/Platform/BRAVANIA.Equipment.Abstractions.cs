using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Equipment.Abstractions;

/// <summary>
/// 设备服务（宿主实现）：持有当前设备组态。组态重建后 Current 换成新实例。
/// </summary>
public interface IEquipmentService
{
    EquipmentOptions Current { get; }
}
