/*
 * Teaching-point data: PointItem holds a category, description, speed, acceleration and
 * deceleration; PointCategory has no named members, so Category defaults to 0.
 */
namespace BRAVANIA.Core.Models;

/// <summary>
/// 点位分类。
/// </summary>
public enum PointCategory
{
}

/// <summary>
/// 示教点位。
/// </summary>
public sealed class PointItem
{
    public PointCategory Category { get; set; }
    public string Description { get; set; } = string.Empty;
    public double Speed { get; set; }
    public double Acceleration { get; set; }
    public double Deceleration { get; set; }
}
