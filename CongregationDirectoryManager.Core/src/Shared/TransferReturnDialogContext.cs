using System;
using System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// What the transfer-RETURN dialog needs: the publisher's name, the slip's valid-from
/// date, the last previously reported service month on the outgoing slip, the clock
/// (report date defaults to today), and a lookup of the available group numbers.
/// Mirrors <see cref="TransferDialogContext"/>.
/// </summary>
public sealed record TransferReturnDialogContext(
    string DisplayName,
    DateOnly TransferDate,
    ServiceMonthPosition LastServiceMonth,
    DateOnly Today,
    Func<int, IReadOnlyList<int>> GroupNumbers);
