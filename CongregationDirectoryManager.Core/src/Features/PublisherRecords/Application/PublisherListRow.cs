using System.Collections.Immutable;
using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>
/// One publisher row in the shared sortable list.
/// Stays in step with the publisher's saved changes, and builds the publisher's editable monthly rows.
/// </summary>
public sealed partial class PublisherListRow : PublisherListItem, IDisposable
{
    private readonly IPublisherRepository _repository;
    private readonly IStatusReporter _statusReporter;
    private readonly Action<Publisher>? _onPublisherReplaced;
    private readonly PioneerGoalSettings _pioneerGoals;
    private readonly SemaphoreSlim _saveLock = new(1, 1);
    private bool _disposed;
    private ICommand? _monthCommitCommand;

    /// <summary>
    /// Provisional "if submitted now" pioneer indicator for the row's selected service year.
    /// </summary>
    public PioneerMiniAnalysisViewModel Mini { get; } = new();

    /// <param name="repository">The publisher's repository, so each editable month field can save itself.</param>
    /// <param name="statusReporter">Lets those per-field saves announce themselves in the shared details bar.</param>
    /// <param name="publisher">The publisher this row stands for.</param>
    /// <param name="onPublisherReplaced">
    /// Lets the shared list keep its source of truth in sync with a saved change;
    /// optional, defaults to no-op.
    /// </param>
    /// <param name="pioneerGoals">
    /// Goals the row's mini indicator judges the publisher against.
    /// </param>
    public PublisherListRow(IPublisherRepository repository, IStatusReporter statusReporter, Publisher publisher, Action<Publisher>? onPublisherReplaced = null,
        PioneerGoalSettings? pioneerGoals = null)
    {
        ArgumentNullException.ThrowIfNull(repository);
        ArgumentNullException.ThrowIfNull(statusReporter);
        ArgumentNullException.ThrowIfNull(publisher);

        _repository = repository;
        _statusReporter = statusReporter;
        _onPublisherReplaced = onPublisherReplaced;
        _pioneerGoals = pioneerGoals ?? PioneerGoalSettings.Default;
        Publisher = publisher;
        EditableMonths = BuildEditableMonths(publisher);
        Mini.Update(publisher, _pioneerGoals);
    }

    /// <summary>Commits the given month row's edits.</summary>
    public ICommand MonthCommitCommand => _monthCommitCommand ??=
        new RelayCommand<EditableMonthViewModel?>(row => { if (row is not null) _ = row.CommitAsync(); });

    /// <summary>The underlying publisher. Raises property-changed so the row component picks up service changes.</summary>
    [ObservableProperty] public partial Publisher Publisher { get; private set; }

    /// <summary>
    /// True when the publisher's appointments classify as full-time. Drives the appointed pill.
    /// </summary>
    public bool IsFullTimeAppointed => AppointmentClassifier.IsFullTime(Publisher.Details.Appointments);

    /// <summary>
    /// True when a full-time appointed publisher is a pioneer in every month they were in service, having served at least one month. False for non-appointed publishers.
    /// </summary>
    public bool IsPioneerAllYear
    {
        get
        {
            if (!IsFullTimeAppointed) return false;
            var details = Publisher.Details;
            var bounds = details.Bounds;
            var pioneerPeriod = details.EffectivePioneerPeriod;
            for (var slot = 0; slot < 12; slot++)
            {
                // Months outside the publisher's service bounds are skipped; any in-bounds month
                // without pioneer status fails the check.
                if (bounds.IsOutside(slot) || pioneerPeriod.IsPioneerMonth(slot)) continue;
                return false;
            }
            // A publisher with no months in service would pass the loop vacuously, so at least one
            // month is required.
            return bounds.MonthsInService > 0;
        }
    }

    /// <summary>
    /// True when the publisher is full-time appointed or at least one month is marked auxiliary pioneer.
    /// </summary>
    public bool HasReportableMonth => IsFullTimeAppointed || EditableMonths.Any(m => m.AuxiliaryPioneer);

    /// <summary>The publisher's month rows, projected for the editable fields.</summary>
    public IReadOnlyList<EditableMonthViewModel> EditableMonths { get; private set; }

    /// <summary>Serializes the per-month saves of this row.</summary>
    internal SemaphoreSlim SaveLock => _saveLock;

    /// <summary>The shared list's display: the same <see cref="Publisher.DisplayName"/> a plain publisher list shows.</summary>
    public override string Display => Publisher.DisplayName;

    /// <summary>A publisher row is never a group header.</summary>
    public override bool IsHeader => false;

    /// <summary>
    /// Replaces the row's publisher with a freshly reloaded one and, when the month set is unchanged, keeps the rows the user is typing in.
    /// </summary>
    /// <remarks>
    /// When <paramref name="justSavedMonth"/> is supplied, that one month's row takes the refreshed record as its new baseline; every other month's row keeps its instance and the user's mid-typing edits.
    /// </remarks>
    internal void ReplacePublisher(Publisher refreshed, ServiceMonth? justSavedMonth)
    {
        ArgumentNullException.ThrowIfNull(refreshed);
        Publisher = refreshed;
        // Called before the month rows are touched so the shared list holds the new publisher even
        // if the rows are rebuilt.
        _onPublisherReplaced?.Invoke(refreshed);

        // A changed month set means row positions no longer match, so all rows are rebuilt and
        // in-progress edits are lost.
        if (!RefreshedMonthsAlignWithExisting(refreshed))
        {
            UnsubscribeMonths(EditableMonths);
            EditableMonths = BuildEditableMonths(refreshed);
            OnPropertyChanged(nameof(EditableMonths));
            OnPropertyChanged(nameof(HasReportableMonth));
            return;
        }

        // Every row reads its service bounds and pioneer period from the new publisher.
        foreach (var month in EditableMonths) month.RaisePublisherChanged();

        // With aligned months the same index refers to the same month in both lists, so only the
        // just-saved row takes the refreshed values as its baseline.
        for (var i = 0; i < EditableMonths.Count; i++)
        {
            // When justSavedMonth is null no month matches and every row keeps its edits.
            if (EditableMonths[i].ServiceMonthKey != justSavedMonth) continue;
            EditableMonths[i].AcceptBaseline(refreshed.Details.Months[i]);
            break;
        }
    }

    /// <summary>
    /// Unhooks the per-month property-changed handlers so the shared list drops its reference after swapping a publisher out.
    /// </summary>
    public void Dispose()
    {
        // Repeated disposal is ignored so the semaphore is disposed only once.
        if (_disposed) return;
        _disposed = true;
        UnsubscribeMonths(EditableMonths);
        _saveLock.Dispose();
    }

    /// <summary>
    /// True when the refreshed publisher has the same months, in the same order, as the existing rows.
    /// </summary>
    private bool RefreshedMonthsAlignWithExisting(Publisher refreshed)
    {
        var refreshedMonths = refreshed.Details.Months;
        if (refreshedMonths.Length != EditableMonths.Count) return false;
        for (var i = 0; i < refreshedMonths.Length; i++)
        {
            if (refreshedMonths[i].ServiceMonthKey != EditableMonths[i].ServiceMonthKey) return false;
        }
        return true;
    }

    private ImmutableArray<EditableMonthViewModel> BuildEditableMonths(Publisher publisher)
    {
        var months = publisher.Details.Months;
        // A default (uninitialised) immutable array is treated as empty rather than enumerated.
        if (months.IsDefaultOrEmpty) return [];

        var builder = ImmutableArray.CreateBuilder<EditableMonthViewModel>(months.Length);
        foreach (var baseline in months)
        {
            var monthVm = new EditableMonthViewModel(_repository, this, _statusReporter, baseline);
            monthVm.PropertyChanged += OnMonthPropertyChanged;
            builder.Add(monthVm);
        }
        // MoveToImmutable requires the count to equal the capacity; one row is added per month, so
        // it always does.
        return builder.MoveToImmutable();
    }

    private void UnsubscribeMonths(IReadOnlyList<EditableMonthViewModel> months)
    {
        foreach (var monthVm in months) monthVm.PropertyChanged -= OnMonthPropertyChanged;
    }

    private void OnMonthPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A null property name means all properties changed, which may include the
        // auxiliary-pioneer flag.
        if (e.PropertyName is nameof(EditableMonthViewModel.AuxiliaryPioneer) or null)
            OnPropertyChanged(nameof(HasReportableMonth));
    }

    /// <summary>
    /// Push appointment + report-bound changes into the Mini.
    /// </summary>
    partial void OnPublisherChanged(Publisher value)
    {
        OnPropertyChanged(nameof(IsFullTimeAppointed));
        OnPropertyChanged(nameof(IsPioneerAllYear));
        OnPropertyChanged(nameof(HasReportableMonth));
        // The mini indicator is recomputed whenever the publisher is replaced, using the goals
        // fixed at construction.
        Mini.Update(value, _pioneerGoals);
    }
}

/// <summary>
/// A group header in the shared publisher list.
/// </summary>
public sealed class PublisherGroupHeader : PublisherListItem
{
    /// <summary>A header standing for the publisher group at <paramref name="groupPath"/>.</summary>
    public PublisherGroupHeader(string groupPath, string display)
    {
        ArgumentNullException.ThrowIfNull(groupPath);
        ArgumentNullException.ThrowIfNull(display);
        GroupPath = groupPath;
        Display = display;
    }

    /// <summary>The path of the group this header stands for.</summary>
    public string GroupPath { get; }

    /// <inheritdoc />
    public override string Display { get; }

    /// <inheritdoc />
    public override bool IsHeader => true;
}

/// <summary>
/// An element of the shared publisher list: a publisher row or a group header.
/// </summary>
public abstract class PublisherListItem : ObservableObject
{
    private protected PublisherListItem()
    {
    }

    /// <summary>What this item reads as in the list: a publisher's display name, or the group header's label.</summary>
    public abstract string Display { get; }

    /// <summary>True for a group header, false for a publisher.</summary>
    public abstract bool IsHeader { get; }
}
