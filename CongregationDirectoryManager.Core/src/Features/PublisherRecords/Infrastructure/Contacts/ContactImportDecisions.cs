/*
 * Immutable records holding import decisions: for each row, an action, an optional target
 * publisher key, names, and an apply flag plus value for address, phone and emergency.
 */
using System;
using System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

public sealed record ContactFieldDecision(bool Apply, string Value)
{
    /// <summary>
    /// A shared instance with Apply false and an empty Value; records compare by value, so any
    /// equal decision equals it.
    /// </summary>
    public static ContactFieldDecision None { get; } = new(Apply: false, Value: "");
}

public sealed record ContactRowDecision(
    int RowId,
    ContactRowAction Action,
    string? TargetPublisherKey,
    string FirstName,
    string LastName,
    ContactFieldDecision Address,
    ContactFieldDecision Phone,
    ContactFieldDecision Emergency);

public sealed record ContactImportDecisions(IReadOnlyList<ContactRowDecision> Rows)
{
    public static ContactImportDecisions Empty { get; } = new(Array.Empty<ContactRowDecision>());
}
