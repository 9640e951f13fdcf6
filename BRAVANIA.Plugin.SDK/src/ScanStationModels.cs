/*
 * Data types for a scan station: a single track and serial scan record, a snapshot of counters and
 * the last scan, and an event that publishes one record.
 */
using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK;

// ==================== 扫描 ====================

/// <summary>
/// 轨道/序列号配对扫描记录
/// </summary>
public sealed class ScanRecord
{
    /// <summary>
    /// The record is set only at creation, through init-only properties.
    /// </summary>
    public string TrackId { get; init; } = string.Empty;
    public string SerialNumber { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to the local time when the record is created.
    /// </summary>
    public DateTime ScannedTime { get; init; } = DateTime.Now;
    public bool Success { get; init; }
}

/// <summary>
/// 扫描工站快照
/// </summary>
public sealed class ScanStationSnapshot
{
    /// <summary>
    /// The snapshot is mutable. Nothing in this type changes its counters or last scan.
    /// </summary>
    public ScanRecord? LastScan { get; set; }
    public int TodayCount { get; set; }
    public int ErrorCount { get; set; }
}

/// <summary>
/// 扫描事件
/// </summary>
public sealed class ScanRecordedEvent : BRAVANIAEventBase
{
    public ScanRecordedEvent(ScanRecord record)
    {
        Record = record;
    }

    public ScanRecord Record { get; }
}
