using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// A completed Transfer record (Phase 1): the Person's closed Service — effective immediately,
/// not a draft. Each occurrence is its own history row (S-71): a transferred-in-again
/// Person gets a second record rather than reopening — and silently overwriting — this one. The
/// statement's last month is computed at snapshot time and frozen here.
/// </summary>
public sealed class PublisherTransferEntity
{
    /// <summary>
    /// One row per transfer occurrence; a second transfer adds a row, never reopens an old one.
    /// </summary>
    public int Id { get; set; }
    public int PublisherId { get; set; }
    public PublisherEntity Publisher { get; set; } = null!;
    public DateOnly TransferDate { get; set; }
    public int LastServiceYear { get; set; }
    /// <summary>
    /// Frozen when the transfer is recorded; CoversWholeYear compares against LastServiceYear.
    /// </summary>
    public int LastServiceMonth { get; set; }
    /// <summary>Admin bookkeeping (S-71). Empty for records that predate it.</summary>
    public string DestinationCongregation { get; set; } = "";
    /// <summary>
    /// These default to empty, not null, so rows that predate them still meet the required-column
    /// rule.
    /// </summary>
    public string SecretaryContact { get; set; } = "";
    public string Notes { get; set; } = "";
    public DateOnly? DocumentsSentDate { get; set; }
    /// <summary>
    /// True when the Person was already non-publishing at transfer time — the RCM's independent
    /// statement (S-71 §7): a wavet with just remarks, which then goes into inactivity. One that
    /// carried on actual ministry until the move is false, and gets the regular remark.
    /// </summary>
    public bool WasInactive { get; set; }
    /// <summary>Inbound: null while the return is pending — the Service is closed.</summary>
    public DateOnly? ReturnDate { get; set; }
    /// <summary>
    /// When ReturnServiceYear is null, CoversWholeYear falls back to deriving the year from
    /// ReturnDate.
    /// </summary>
    public int? ReturnServiceYear { get; set; }
    public int? ReturnServiceMonth { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }

    /// <summary>Open until the return is registered.</summary>
    public bool IsOpen => ReturnDate is null;

    /// <summary>
    /// True when the absence covers this whole service year: a year after the last-service year and
    /// before the return year (or any later year while the return is still pending).
    /// </summary>
    public bool CoversWholeYear(int serviceYear)
    {
        // The last-service year itself is never covered, since it still holds months served before
        // the move.
        if (serviceYear <= LastServiceYear) return false;
        // With no return yet, every later year counts as fully absent.
        if (ReturnDate is not { } returned) return true;
        var returnYear = ReturnServiceYear ?? ServiceMonthPosition.Of(returned).ServiceYear;
        // The return year is excluded. Example: LastServiceYear 2022 and return year 2025 cover
        // 2023 and 2024 only.
        return serviceYear < returnYear;
    }
}
