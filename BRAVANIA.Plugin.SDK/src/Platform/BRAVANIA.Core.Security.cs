/*
 * Permission declarations: attributes that attach permission codes, or a no-permission reason, to
 * methods, views and elements, plus the audit policy enum and the permission code constants.
 */
namespace BRAVANIA.Core.Security;

/// <summary>
/// 写操作命令的权限声明（RexA013–RexA016 检查）。
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class PermissionCommandAttribute(string permissionCode) : Attribute
{
    public string PermissionCode { get; } = permissionCode;

    /// <summary>是否需要双人复核。</summary>
    public bool RequireSecondApproval { get; set; }

    /// <summary>审计策略。</summary>
    public AuditPolicy AuditPolicy { get; set; }
}

/// <summary>
/// 显式声明写操作命令无需权限，并留下原因。
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class NoPermissionAttribute(string reason) : Attribute
{
    public string Reason { get; } = reason;
}

/// <summary>
/// 仅当用户具备权限时显示所标注的元素。
/// </summary>
public sealed class PermissionVisibleAttribute(string permissionCode) : Attribute
{
    /// <summary>
    /// This attribute and RequiresPermissionForViewAttribute have no AttributeUsage, so they take
    /// the default: any target, one per element, inherited.
    /// </summary>
    public string PermissionCode { get; } = permissionCode;
}

/// <summary>
/// 打开所标注的视图需要权限。
/// </summary>
public sealed class RequiresPermissionForViewAttribute(string permissionCode) : Attribute
{
    public string PermissionCode { get; } = permissionCode;
}

/// <summary>
/// 服务方法需要权限；方法体须调用 <c>ISecurityService.EnsureHasPermission</c>（RexA026）。
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class RequiresServicePermissionAttribute(string permissionCode) : Attribute
{
    /// <summary>
    /// RexA026 finds this attribute by its full name string, so moving or renaming it means
    /// updating that analyzer's constant.
    /// </summary>
    public string PermissionCode { get; } = permissionCode;
}

/// <summary>
/// 命令审计策略。
/// </summary>
public enum AuditPolicy
{
    /// <summary>审计时附带完整状态快照。</summary>
    AlwaysWithFullSnapshot = 3,

    /// <summary>审计时附带完整状态快照与操作理由。</summary>
    AlwaysWithFullSnapshotAndJustification = 4,
}

/// <summary>
/// 权限码常量（{Domain}.{Action}）。
/// </summary>
public static class PermissionCodes
{
    public static class Motion
    {
        /// <summary>
        /// The RexA014 fix test expects a "Motion.Home" literal to be rewritten to this constant,
        /// so the value and that literal must stay equal.
        /// </summary>
        public const string Home = "Motion.Home";
    }
}
