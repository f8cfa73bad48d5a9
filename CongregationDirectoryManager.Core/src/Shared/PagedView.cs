/*
 * Exposes one page of a read-only list at a time for data binding, or the whole list when paging
 * is off or everything fits on one page. The constructor, SetSource, SetPaging and the generated
 * NextPageCommand and PreviousPageCommand all change state and then call Recompute. Recompute
 * clamps the page index, slices the list, raises change notifications for every derived property
 * and refreshes both commands' CanExecute.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CongregationDirectoryManager.Core.Shared;

public sealed partial class PagedView<T> : ObservableObject
{
    public IReadOnlyList<T> PageItems { get; private set; } = [];

    public int PageCount { get; private set; } = 1;

    private IReadOnlyList<T> _source;
    private bool _enabled;
    private int _pageSize;
    /// <summary>
    /// Zero-based; CurrentPage adds one for display.
    /// </summary>
    private int _page;

    public PagedView(IReadOnlyList<T> source, bool enabled, int pageSize)
    {
        _source = source ?? [];
        _enabled = enabled;
        // Held at least 1 so the page-count division in Recompute can never divide by zero.
        _pageSize = Math.Max(1, pageSize);
        Recompute();
    }

    public int CurrentPage => _page + 1;
    public string PageInfo => $"{CurrentPage} / {PageCount}";
    public bool HasMultiplePages => PageCount > 1;
    public bool CanGoPrevious => _page > 0;
    public bool CanGoNext => _page < PageCount - 1;

    public void SetSource(IReadOnlyList<T> source)
    {
        _source = source ?? [];
        // The page index is kept; Recompute clamps it if the new source has fewer pages.
        Recompute();
    }

    public void SetPaging(bool enabled, int pageSize)
    {
        _enabled = enabled;
        _pageSize = Math.Max(1, pageSize);
        // Page boundaries move with a new size, so the view returns to the first page.
        _page = 0;
        Recompute();
    }

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private void NextPage()
    {
        if (!CanGoNext)
        {
            return;
        }

        _page++;
        Recompute();
    }

    [RelayCommand(CanExecute = nameof(CanGoPrevious))]
    private void PreviousPage()
    {
        if (!CanGoPrevious)
        {
            return;
        }

        _page--;
        Recompute();
    }

    private void Recompute()
    {
        var total = _source.Count;

        if (!_enabled || total <= _pageSize)
        {
            PageCount = 1;
            _page = 0;
            // PageItems is the source list itself here, not a copy.
            PageItems = _source;
        }
        else
        {
            // Ceiling division: 25 items at size 10 give (25 + 9) / 10 = 3 pages.
            PageCount = (total + _pageSize - 1) / _pageSize;
            // If the source shrinks from 25 to 15 items while on index 2, this clamps the index to
            // 1.
            _page = Math.Min(Math.Max(_page, 0), PageCount - 1);
            PageItems = _source.Skip(_page * _pageSize).Take(_pageSize).ToList();
        }

        // The derived properties have no setters, so every notification is raised here.
        OnPropertyChanged(nameof(PageItems));
        OnPropertyChanged(nameof(PageCount));
        OnPropertyChanged(nameof(CurrentPage));
        OnPropertyChanged(nameof(PageInfo));
        OnPropertyChanged(nameof(HasMultiplePages));
        OnPropertyChanged(nameof(CanGoPrevious));
        OnPropertyChanged(nameof(CanGoNext));
        NextPageCommand.NotifyCanExecuteChanged();
        PreviousPageCommand.NotifyCanExecuteChanged();
    }
}
