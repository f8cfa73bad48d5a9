using System.Collections.ObjectModel;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Application;

/// <summary>
/// One outsider on the Outsiders screen: the person's data and the two contact periods of the
/// service year. The periods commit their edits through <see cref="CommitPeriod"/>.
/// </summary>
public sealed class OutsiderRowViewModel
{
    private readonly OutsidersViewModel _page;

    public OutsiderRowViewModel(OutsiderRow row, OutsidersViewModel page)
    {
        ArgumentNullException.ThrowIfNull(row);
        ArgumentNullException.ThrowIfNull(page);
        _page = page;
        Person = row.Person;
        ServiceYear = row.Period1.ServiceYear;
        Period1 = new OutsiderPeriodViewModel(row.Period1, this, ContactWindow.Period1);
        Period2 = new OutsiderPeriodViewModel(row.Period2, this, ContactWindow.Period2);
    }

    public Outsider Person { get; }

    public int PersonId => Person.Id;

    public int ServiceYear { get; }

    public string FullName => Person.FullName;

    public OutsiderPeriodViewModel Period1 { get; }

    public OutsiderPeriodViewModel Period2 { get; }

    /// <summary>The removal date and the notes, as one line under the name.</summary>
    public string SummaryLine => string.Join(" · ", new[]
    {
        Person.RemovalDate is null ? null : $"{Strings.OutsidersDialogRemovalDate}: {OutsiderDateFormat.Format(Person.RemovalDate)}",
        Person.Notes,
    }.Where(s => !string.IsNullOrWhiteSpace(s)));

    public bool HasContact => !string.IsNullOrWhiteSpace(Person.ContactInfo);

    public string ContactText => HasContact ? Person.ContactInfo! : Strings.OutsidersDialogContactInfoPlaceholder;

    public string PeriodsTitle => string.Format(Strings.OutsidersDialogContactSectionFormat, ServiceYear);

    /// <summary>The page's elder list, shared by every period combo.</summary>
    public ObservableCollection<ElderOption> Elders => _page.Elders;

    public OutsiderPeriodViewModel PeriodOf(int period) => period == ContactWindow.Period2 ? Period2 : Period1;

    public ElderOption? ResolveElder(int? publisherId) => _page.ResolveElder(publisherId);

    public DateOnly Today() => _page.Today();

    public DateTime? GlobalDeadlineFor(int period) =>
        period == ContactWindow.Period2 ? _page.Period2Deadline : _page.Period1Deadline;

    public void CommitPeriod(OutsiderPeriod period) => _page.CommitPeriod(period);
}
