namespace BRAVANIA.Equipment.States;

/// <summary>
/// 设备状态。
/// </summary>
public enum EquipmentState
{
    Ready,
}
