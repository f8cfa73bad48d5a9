using System.Globalization;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>
/// Formatting and parsing of the two dates the user types on the Outsiders screen — the
/// removal date and the reminder deadlines. Kept in the Core (and out of the screen) so
/// the format the user sees and the format that is persisted can never drift apart: both
/// go through <see cref="Format"/>/<see cref="Parse"/>, and the user's culture does not
/// enter into it — <see cref="CultureInfo.InvariantCulture"/> is what reads
/// <c>31.12.2025</c> the same way everywhere.
/// </summary>
/// <remarks>
/// Parsing is deliberately generous with <em>separators</em> and strict with the
/// <em>order</em> (day, month, year): people type <c>31.12.2025</c>, <c>31/12/2025</c> and
/// often <c>31-12-2025</c>, and all three mean the same day. Accepting <c>d.M.yyyy</c> as
/// well means <c>1.2.2026</c> is read as 1 February. The parse is bounded to this list of
/// formats rather than accepting every string .NET would swallow.
/// </remarks>
public static class OutsiderDateFormat
{
    /// <summary>The one format a stored date is ever rendered in: <c>dd.MM.yyyy</c>.</summary>
    public const string Pattern = "dd.MM.yyyy";

    /// <summary>
    /// Only the dotted form takes one-digit day and month, so "1.2.2026" parses while "1/2/2026"
    /// and "1-2-2026" come back null.
    /// </summary>
    private static readonly string[] AcceptedInputs = ["dd.MM.yyyy", "d.M.yyyy", "yyyy-MM-dd", "dd-MM-yyyy", "dd/MM/yyyy"];

    /// <summary>
    /// A missing date renders as an empty string, which Parse turns back into null.
    /// </summary>
    public static string Format(DateOnly? date) =>
        date is { } value ? value.ToString(Pattern, CultureInfo.InvariantCulture) : "";

    /// <summary>
    /// The date behind a piece of typed text, or <c>null</c> for one that does not read
    /// as a date — which the caller can then report as its own field error, never as a
    /// .NET parse message.
    /// </summary>
    public static DateOnly? Parse(string? text)
    {
        // Blank text returns the same null as unreadable text, so an optional date field can be
        // left empty.
        if(string.IsNullOrWhiteSpace(text))
            return null;
        // Only the ends are trimmed; with DateTimeStyles.None, spaces inside the date make it
        // fail.
        return DateOnly.TryParseExact(text.Trim(), AcceptedInputs, CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var date)
            ? date
            : null;
    }
}
