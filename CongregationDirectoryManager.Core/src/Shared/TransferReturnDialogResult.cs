namespace CongregationDirectoryManager.Core.Shared;

using System;

/// <summary>
/// Outcome of the transfer-RETURN dialog: the return report date, the first reported
/// service month, whether the publisher returns as inactive, and the chosen group number.
/// </summary>
public sealed record TransferReturnDialogResult(
    DateOnly ReturnDate,
    ServiceMonthPosition FirstServiceMonth,
    bool AsInactive,
    int? GroupNumber);
