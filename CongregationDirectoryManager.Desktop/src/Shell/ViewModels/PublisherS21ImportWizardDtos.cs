namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Localization;

/// <summary>
///     One S-21 card file awaiting import.
/// </summary>
public sealed record S21FileRowViewModel(string Path, string Text, string YearText, bool IsFailure)
{
    /// <summary>
    /// Path.GetFileName keeps only the last segment, so "C:\cards\a.pdf" shows as "a.pdf".
    /// </summary>
    public string FileName => System.IO.Path.GetFileName(Path);

    /// <summary>A file the scan accepted: its name on the card and its service year.</summary>
    public static S21FileRowViewModel Consistent(PublisherS21File file, bool exactDuplicate) =>
        new(file.Path, file.DisplayName, file.ServiceYear.ToString(System.Globalization.CultureInfo.InvariantCulture), false);

    /// <summary>A file the scan refused, with the reason.</summary>
    public static S21FileRowViewModel Failure(Core.Features.PublisherRecords.Domain.PublisherLoadFailure failure) =>
        new(failure.Source, failure.Reason, string.Empty, true);
}

/// <summary>
/// Built-in published S-21 group shown in the manual group picker.
/// </summary>
/// <param name="Label">Localized group label.</param>
/// <param name="Number">S-21 group number to store; null means outside a group.</param>
public sealed record GroupOptionViewModel(string Label, int? Number)
{
    /// <summary>
    /// Combo boxes that render items by ToString show the label rather than the record text.
    /// </summary>
    public override string ToString() => Label;
}

/// <summary>
/// One service year of an S-21 import outcome, with its action and detail text.
/// </summary>
public sealed record S21YearRowViewModel(string YearText, string ActionText, string DetailText)
{
    public static S21YearRowViewModel From(PublisherS21YearOutcome year)
    {
        // Any action not listed, including Unchanged, falls back to the unchanged label.
        var actionText = year.Action switch
        {
            PublisherS21CardAction.NewCard => Strings.PublisherS21ActionNewCard,
            PublisherS21CardAction.Fill => Strings.PublisherS21ActionFill,
            PublisherS21CardAction.Restore => Strings.PublisherS21ActionRestore,
            _ => Strings.PublisherS21ActionUnchanged,
        };

        // Only NewCard uses its created-year wording when ServiceYearCreated is set; Fill, Restore
        // and any other action share the filled/kept wording.
        var detailText = year.Action switch
        {
            PublisherS21CardAction.NewCard when year.ServiceYearCreated
                => string.Format(Strings.PublisherS21DetailYearCreatedFormat, year.ServiceYear, year.MonthsFilled),
            PublisherS21CardAction.NewCard
                => string.Format(Strings.PublisherS21DetailNewCardFormat, year.MonthsFilled),
            PublisherS21CardAction.Unchanged
                => Strings.PublisherS21DetailUnchanged,
            _
                => string.Format(Strings.PublisherS21DetailFillFormat, year.MonthsFilled, year.MonthsKept),
        };

        // ServiceYear is formatted with the current culture's ToString.
        return new S21YearRowViewModel(year.ServiceYear.ToString(), actionText, detailText);
    }
}
