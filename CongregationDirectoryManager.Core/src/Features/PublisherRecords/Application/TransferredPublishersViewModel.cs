using System.Globalization;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>One row in the transferred-publishers list (view-model).</summary>
public sealed class TransferredPublisherRowViewModel
{
    public TransferredPublisherRowViewModel(TransferredPublisher person)
    {
        Person = person;
        // Search text is built once here, from the name and the destination folded together, so
        // edits to Person after construction are not reflected in search matches.
        SearchText = DiacriticFolding.Fold(person.DisplayName + " " + person.Details.DestinationCongregation);
    }

    /// <summary>
    /// Rows wrap the domain object rather than copying it, so every property except SearchText
    /// reads its current values.
    /// </summary>
    public TransferredPublisher Person { get; }

    public string DisplayName => Person.DisplayName;

    /// <summary>
    /// With no destination congregation the subtitle is just the transfer date, so it never starts
    /// with a dangling separator.
    /// </summary>
    public string Subtitle => Person.Details.DestinationCongregation.Length > 0
        ? Person.Details.DestinationCongregation + " · " + TransferredPublishersViewModel.FormatDate(Person.TransferDate)
        : TransferredPublishersViewModel.FormatDate(Person.TransferDate);

    /// <summary>Whether the documents have not been sent yet (no send date).</summary>
    public bool IsToSend => Person.Details.DocumentsSentDate is null;

    /// <summary>Whether the documents have already been sent.</summary>
    public bool IsSent => !IsToSend;

    /// <summary>The formatted date the documents were sent, if any.</summary>
    public string SentText => Person.Details.DocumentsSentDate is { } sent
        ? string.Format(CultureInfo.CurrentCulture, Strings.TransferredPillSentFormat, TransferredPublishersViewModel.FormatDate(sent))
        : "";

    /// <summary>Whether the publisher was inactive before being transferred.</summary>
    public bool WasInactive => Person.WasInactive;

    /// <summary>
    /// Internal so only the list filtering in this assembly matches against it; it is the folded
    /// form, so queries must be folded the same way to match.
    /// </summary>
    internal string SearchText { get; }
}

/// <summary>One row in the year table — a month of service report (view-model).</summary>
public sealed record TransferredMonthRow(
    string MonthLabel,
    bool Participated,
    string ServiceText,
    string BibleStudies,
    bool AuxiliaryPioneer,
    string Hours,
    string Remarks,
    bool IsLocked,
    string LockTooltip,
    bool HasKeptEntry);

/// <summary>One row in the info cards — a label and a value (view-model).</summary>
public sealed record TransferredInfoRow(string Label, string Value);

/// <summary>A year selectable for export (view-model).</summary>
public sealed record TransferredExportYear(int Year, string Label);
