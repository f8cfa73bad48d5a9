using System.Globalization;

using CommunityToolkit.Mvvm.ComponentModel;

using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>
/// One month of the Attendance Tracking grid's type-in-place year view.
/// <para>
/// Binding straight to the repository entity would mean <see cref="IsBlank"/>, <see cref="Values"/>, and the
/// invalid-flag never recompute as the computer person types -- and the totals strip under the grid has to
/// react on every keystroke. Holding plain strings also lets a non-numeric entry stay visible (and flagged)
/// instead of being swallowed as zero.
/// </para>
/// </summary>
public sealed partial class MonthlyCountRowViewModel : ObservableObject
{
    private readonly Action<MonthlyCountRowViewModel> _commit;
    private bool _loading;

    public MonthlyCountRowViewModel(
        int monthOrdinal,
        string monthLabel,
        bool isFuture,
        bool isCurrent,
        FacilityMonthlyCount? stored,
        Action<MonthlyCountRowViewModel> commit)
    {
        ArgumentNullException.ThrowIfNull(commit);
        MonthOrdinal = monthOrdinal;
        MonthLabel = monthLabel;
        IsFuture = isFuture;
        IsCurrent = isCurrent;
        _commit = commit;

        // Setting the properties here runs the change hooks; the flag keeps them from committing
        // stored values during construction.
        _loading = true;
        if (stored is not null)
        {
            InterestedText = Format(stored.Interested);
            PublishersText = Format(stored.Publishers);
            BaptizedText = Format(stored.Baptized);
            Note = stored.Note ?? "";
        }
        _loading = false;
    }

    public int MonthOrdinal { get; }
    public string MonthLabel { get; }
    public bool IsFuture { get; }
    public bool IsEditable => !IsFuture;
    public bool IsCurrent { get; }

    [ObservableProperty] public partial string InterestedText { get; set; } = "";
    [ObservableProperty] public partial string PublishersText { get; set; } = "";
    [ObservableProperty] public partial string BaptizedText { get; set; } = "";
    [ObservableProperty] public partial string Note { get; set; } = "";

    [ObservableProperty] public partial bool IsInvalid { get; private set; }

    /// <summary>
    /// True when nothing has been entered yet -- there is nothing to save, so the screen waits for the
    /// computer person's typing rather than writing an empty row.
    /// </summary>
    public bool IsBlank =>
        InterestedText.Trim().Length == 0
        && PublishersText.Trim().Length == 0
        && BaptizedText.Trim().Length == 0
        && Note.Trim().Length == 0;

    /// <summary>The three parsed counts, or <see langword="null"/> while any of them is not a whole number.</summary>
    public (int Interested, int Publishers, int Baptized)? Values
    {
        get
        {
            // Stops at the first count that fails to parse; "12a" in any one of the three cells
            // makes the whole tuple null.
            if (!TryParse(InterestedText, out int interested) || !TryParse(PublishersText, out int publishers)
                || !TryParse(BaptizedText, out int baptized)) return null;
            return (interested, publishers, baptized);
        }
    }

    /// <summary>
    /// Show the entity's authoritative figures -- after a sheet import or a durability restore -- without
    /// echoing them straight back into it.
    /// </summary>
    public void FillFrom(InmateCounts counts)
    {
        ArgumentNullException.ThrowIfNull(counts);
        _loading = true;
        InterestedText = Format(counts.Interested);
        PublishersText = Format(counts.Publishers);
        BaptizedText = Format(counts.Baptized);
        _loading = false;
        // Called once after loading so the invalid flag reflects the filled figures; this does
        // commit them through the callback unless the month is in the future.
        Changed();
    }

    private void Changed()
    {
        // Future months never validate or commit, and changes made while loading are skipped so
        // that showing stored figures does not write them straight back.
        if (_loading || IsFuture) return;
        // IsInvalid tracks only the three counts; a row with an unparseable count is flagged and
        // not committed, but the typed text stays on screen.
        IsInvalid = Values is null;
        if (IsInvalid) return;
        _commit(this);
    }

    private static string Format(int value) => value.ToString(CultureInfo.CurrentCulture);

    private static bool TryParse(string text, out int value)
    {
        // Counts are whole numbers; a blank cell is read as zero.
        if (text.Trim().Length == 0) { value = 0; return true; }
        // NumberStyles.None admits digits only, so a sign, spaces inside the number, a decimal
        // point or a group separator fails the parse and flags the row instead of being saved. A
        // value above int.MaxValue fails the same way.
        return int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.CurrentCulture, out value);
    }

    partial void OnInterestedTextChanged(string value) => Changed();
    partial void OnPublishersTextChanged(string value) => Changed();
    partial void OnBaptizedTextChanged(string value) => Changed();
    /// <summary>
    /// A note edit also commits the row, provided the counts are valid.
    /// </summary>
    partial void OnNoteChanged(string value) => Changed();
}
