/*
 * Immutable records carry document list filters, metadata edits and one extracted page's text;
 * they hold values only and have no behavior.
 */
using global::System;
using global::System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// Every parameter defaults to false or null, so a query built with no arguments sets no filter
/// values.
/// </summary>
public sealed record DocumentListQuery(
    bool IncludeDeleted = false,
    bool DeletedOnly = false,
    IReadOnlyList<int>? TagIds = null,
    int? LinkedPublisherId = null,
    int? LinkedOutsiderId = null,
    IReadOnlyList<DocumentKind>? Kinds = null,
    DateOnly? DateFrom = null,
    DateOnly? DateTo = null,
    int? LinkedFacilityId = null);

/// <summary>
/// Title is non-nullable, while DocumentDate and Notes may be null.
/// </summary>
public sealed record DocumentMetadataUpdate(string Title, DateOnly? DocumentDate, string? Notes);

/// <summary>One extracted page.</summary>
public sealed record ProcessedPage(
    int PageNumber,
    string? Label,
    string Text,
    TextSource Source,
    int? Confidence);
