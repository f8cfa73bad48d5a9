/*
 * Bundles the inputs for a removal dialog.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// Preview maps an optional month to a RemovalPreview, so a preview can be built even when no month
/// is given.
/// </summary>
public sealed record RemovalDialogContext(
    string DisplayName,
    int ServiceYear,
    bool HasMonth,
    bool IsEdit,
    int? InitialMonth,
    bool CanAddToOutsiders,
    DateOnly Today,
    Func<int?, RemovalPreview> Preview);
