using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// State and logic for the publisher picker: a search box, a searchable list of
/// candidate publishers, and a right-hand list of what will be added.
/// </summary>
/// <remarks>
/// The pool holds the candidates not yet selected: an item shows in <see cref="Available"/>
/// while it is unselected and matches <see cref="SearchText"/>, and in <see cref="Selected"/>
/// once picked. Search goes through the shared <see cref="DiacriticFolding"/>.
/// </remarks>
public sealed partial class PublisherPickerViewModel : ObservableObject
{
    private readonly List<PublisherPickerItem> _pool;

    /// <summary>The heading, already formatted by the caller.</summary>
    public string MonthLabel { get; }

    /// <summary>The narrowed list of candidates not yet selected, alphabetical by display name.</summary>
    public ObservableCollection<PublisherPickerItem> Available { get; }

    /// <summary>The candidates chosen so far, kept in alphabetical order by display name.</summary>
    public ObservableCollection<PublisherPickerItem> Selected { get; }

    /// <summary>Narrows <see cref="Available"/> to candidates whose display name matches the text.</summary>
    [ObservableProperty]
    public partial string SearchText { get; set; } = "";

    /// <summary>"Add 3" once something is selected, plain "Add" otherwise.</summary>
    public string ConfirmLabel => Selected.Count > 0
        ? string.Format(Strings.AddWithCountFormat, Selected.Count)
        : Strings.AddAction;

    /// <summary>Enabled once at least one publisher has been selected.</summary>
    private bool CanConfirm => Selected.Count > 0;

    /// <summary>The keys of the picked candidates, in the order of <see cref="Selected"/>.</summary>
    public IReadOnlyList<string> SelectedKeys => [.. Selected.Select(i => i.Key)];

    /// <summary>
    /// Raised when the dialog concludes, carrying the keys to add — empty on a cancel.
    /// </summary>
    public event EventHandler<IReadOnlyList<string>>? Completed;

    public PublisherPickerViewModel(string monthLabel, IReadOnlyList<PublisherPickerItem> candidates)
    {
        ArgumentNullException.ThrowIfNull(monthLabel);
        ArgumentNullException.ThrowIfNull(candidates);

        MonthLabel = monthLabel;
        // Sorts once up front; ToList gives the dialog its own list, so removing from and adding
        // to the pool leaves the caller's list alone.
        _pool = candidates.OrderBy(c => c.DisplayName, NameCollation.Comparer).ToList();
        // Starts with the whole pool, not filtered through Matches.
        Available = new ObservableCollection<PublisherPickerItem>(_pool);
        Selected = new ObservableCollection<PublisherPickerItem>();
    }

    /// <summary>Moves an available candidate across into the selection.</summary>
    public void MoveToSelected(PublisherPickerItem item)
    {
        // Remove fails for an item that is already selected or was never a candidate, so a repeat
        // call is a no-op and Selected never holds duplicates.
        if (item is null || !_pool.Remove(item))
        {
            return;
        }

        Available.Remove(item);
        InsertSorted(Selected, item);
        OnSelectionChanged();
    }

    /// <summary>
    /// Moves a selected candidate back out; it returns to <see cref="Available"/> only if it
    /// still matches the current search.
    /// </summary>
    public void MoveToAvailable(PublisherPickerItem item)
    {
        if (item is null || !Selected.Remove(item))
        {
            return;
        }

        // Appended at the end, so the pool stops being sorted; RebuildAvailable sorts again rather
        // than relying on pool order.
        _pool.Add(item);
        // A deselected item hidden by the current search stays only in the pool and reappears once
        // the search changes.
        if (Matches(item))
        {
            InsertSorted(Available, item);
        }

        OnSelectionChanged();
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm() => Completed?.Invoke(this, SelectedKeys);

    [RelayCommand]
    private void Cancel() => Completed?.Invoke(this, []);

    partial void OnSearchTextChanged(string value) => RebuildAvailable();

    private void OnSelectionChanged()
    {
        // ConfirmLabel is computed and raises no change of its own, so each selection change must
        // announce it.
        OnPropertyChanged(nameof(ConfirmLabel));
        // CanConfirm depends on Selected.Count, so the command must be told to re-query it.
        ConfirmCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Repopulates <see cref="Available"/> from the pool filtered by the current search, in the
    /// same order as a fresh picker over the same filtered candidates.
    /// </summary>
    private void RebuildAvailable()
    {
        Available.Clear();
        foreach (var item in _pool.Where(Matches).OrderBy(i => i.DisplayName, NameCollation.Comparer))
        {
            Available.Add(item);
        }
    }

    private bool Matches(PublisherPickerItem item) => DiacriticFolding.Contains(item.DisplayName, SearchText);

    /// <summary>
    /// Inserts keeping alphabetical order by display name, compared ordinally ignoring case.
    /// </summary>
    private static void InsertSorted(ObservableCollection<PublisherPickerItem> list, PublisherPickerItem item)
    {
        var index = 0;
        // Stops at the first name that is not smaller, so a new item goes ahead of any existing
        // equal names.
        while (index < list.Count
            && string.Compare(list[index].DisplayName, item.DisplayName, StringComparison.OrdinalIgnoreCase) < 0)
        {
            index++;
        }

        list.Insert(index, item);
    }
}
