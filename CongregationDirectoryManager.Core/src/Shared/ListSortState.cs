namespace CongregationDirectoryManager.Core.Shared;

using System;

/// <summary>
/// Click state machine for one list header. Clicking the active column toggles its
/// direction; clicking another column makes it active ascending.
///
/// The active column's title gets a direction chevron via <see cref="IconFor" />; every
/// other title shows nothing.
/// </summary>
public sealed class ListSortState {
    public ListSortState(string initialColumn) {
        if (initialColumn is null) {
            throw new ArgumentNullException(nameof(initialColumn));
        }

        ActiveColumn = initialColumn;
        Direction = SortDirection.Ascending;
    }

    public string ActiveColumn { get; private set; }
    public SortDirection Direction { get; private set; }

    public void Toggle(string column) {
        if (column is null) {
            throw new ArgumentNullException(nameof(column));
        }

        // Ordinal comparison, so "Name" and "name" are different columns and clicking the other
        // one resets to ascending.
        if (string.Equals(column, ActiveColumn, StringComparison.Ordinal)) {
            Direction = Direction == SortDirection.Ascending
                ? SortDirection.Descending
                : SortDirection.Ascending;
        }
        else {
            // Switching columns always starts ascending; the previous column's direction is not
            // remembered.
            ActiveColumn = column;
            Direction = SortDirection.Ascending;
        }
    }

    /// The chevron for a header: the active column shows its direction (ChevronUp ascending,
    /// ChevronDown descending); any other column shows None.
    public AppIcon IconFor(string column) {
        // Unlike Toggle, a null column is not rejected here; it simply never matches the active
        // column and gets None.
        if (!string.Equals(column, ActiveColumn, StringComparison.Ordinal)) {
            return AppIcon.None;
        }

        return Direction == SortDirection.Ascending ? AppIcon.ChevronUp : AppIcon.ChevronDown;
    }
}
