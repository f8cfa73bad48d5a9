/*
 * Holds the ministry report screen's state. Reload fetches every publisher from the repository,
 * asks the report service which months are on file and picks one. Rebuild then builds that month's
 * report and anomaly text from the cached publisher list. Reload runs once at construction and
 * again whenever the active year changes. Rebuild runs from the generated SelectedMonth change
 * hook, so it always reads the list the latest Reload stored.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Application;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Features.MinistryReporting.ViewModels;

/// <summary>
/// The ministry report state the browser wraps: the months on file (most recent first), the
/// selected month and its report, rebuilt from the publishers of the active year.
/// </summary>
public sealed partial class MinistryReportViewModel : ObservableObject
{
    private readonly IPublisherRepository _repository;
    private readonly IMinistryReportService _service;
    private readonly IStatusReporter _status;
    /// <summary>
    /// Cached by Reload and read by Rebuild; it stays empty until the first successful load.
    /// </summary>
    private IReadOnlyList<Publisher> _publishers = [];

    public MinistryReportViewModel(
        IPublisherRepository repository,
        IMinistryReportService service,
        IActiveServiceYearProvider activeYear,
        IStatusReporter status)
    {
        ArgumentNullException.ThrowIfNull(activeYear);
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _service = service ?? throw new ArgumentNullException(nameof(service));
        _status = status ?? throw new ArgumentNullException(nameof(status));
        activeYear.ActiveYearChanged += (_, _) => Reload();
        Reload();
    }

    [ObservableProperty]
    public partial IReadOnlyList<ServiceMonthSelection> AvailableMonths { get; private set; } = [];

    [ObservableProperty]
    public partial ServiceMonthSelection? SelectedMonth { get; set; }

    [ObservableProperty]
    public partial MinistryReport? Report { get; private set; }

    [ObservableProperty]
    public partial string StatusText { get; private set; } = "";

    [ObservableProperty]
    public partial bool IsBusy { get; private set; }

    /// <summary>Reloads the publishers, keeping the selected month when it is still on file.</summary>
    public void Reload()
    {
        IsBusy = true;
        try
        {
            _publishers = _repository.LoadAll().Publishers;
            var previous = SelectedMonth;
            AvailableMonths = _service.GetAvailableMonths(_publishers);
            // The previous month is kept only if it is still among the months on file; otherwise
            // the calendar helper picks a default from the list and today's date.
            var month = previous is { } p && AvailableMonths.Contains(p)
                ? p
                : ServiceMonthCalendar.DefaultReportMonth(AvailableMonths, DateTime.Today);
            // The generated setter raises no change when the new month equals the current one, so
            // without this call the report would keep figures from the publishers loaded before.
            if (month == SelectedMonth)
            {
                Rebuild();
            }

            SelectedMonth = month;
        }
        catch (Exception ex)
        {
            // Any failure goes to the status reporter instead of escaping, so a reload started by
            // the active-year event cannot throw back into the provider that raised it.
            _status.Report(StatusSeverity.Error, ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    partial void OnSelectedMonthChanged(ServiceMonthSelection? value) => Rebuild();

    private void Rebuild()
    {
        // With no month selected, for example when no months are on file, the report and status
        // text are cleared.
        if (SelectedMonth is not { } month)
        {
            Report = null;
            StatusText = "";
            return;
        }

        Report = _service.Build(_publishers, month, out var anomalies);
        // Each anomaly goes on its own line of the status text.
        StatusText = string.Join(Environment.NewLine, anomalies);
    }
}
