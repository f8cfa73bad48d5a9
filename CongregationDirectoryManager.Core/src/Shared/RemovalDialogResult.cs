using System;

namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// Outcome of the publisher-removal dialog: the report month, or — for a publisher
/// from the Outsiders book — the date the change took effect.
/// </summary>
public sealed record RemovalDialogResult(int? RemovalMonth, DateOnly? OutsiderRemovalDate);
