using BRAVANIA.Plugin.SDK;

namespace BRAVANIA.Equipment.Contracts;

/// <summary>
/// 设备树节点引用。
/// </summary>
public sealed record EquipmentNodeRef(EquipmentNodeKind Kind);
