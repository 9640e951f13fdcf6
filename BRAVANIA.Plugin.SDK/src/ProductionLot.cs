/*
 * A production lot with planned, completed and defect counts. Its remaining quantity and progress
 * are computed from these counts.
 */
namespace BRAVANIA.Plugin.SDK;

public sealed class ProductionLot
{
    public required string LotId { get; init; }
    public int PlannedQuantity { get; init; }
    public int CompletedQuantity { get; set; }
    public int DefectQuantity { get; set; }
    public DateTime StartTime { get; init; } = DateTime.Now;
    public ProductionStage Stage { get; set; }

    /// <summary>
    /// The result is clamped at zero. With 100 planned and 120 completed, it gives 0.
    /// </summary>
    public int RemainingQuantity => Math.Max(0, PlannedQuantity - CompletedQuantity);
    /// <summary>
    /// With 200 planned and 50 completed, this gives 25. With 250 completed, it is capped at 100. A
    /// planned quantity of zero or less gives 0 and avoids a division by zero.
    /// </summary>
    public double ProgressPercent => PlannedQuantity > 0
        ? Math.Min(100, CompletedQuantity * 100d / PlannedQuantity)
        : 0;
}
