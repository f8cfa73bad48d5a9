using System.Windows.Input;

using Avalonia;
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Behaviors;

/////////////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Attached property that fires a command (parameterized with the edited row's DataContext)
/// every time a DataGrid cell edit commits.
///
/// The command is read from the grid at commit time; the row's DataContext is passed as
/// the command parameter.
/// </summary>
/////////////////////////////////////////////////////////////////////////////////////////
public sealed class CellEditCommitBehavior
{
    public static readonly AttachedProperty<ICommand?> CommitCommandProperty =
        AvaloniaProperty.RegisterAttached<CellEditCommitBehavior, DataGrid, ICommand?>("CommitCommand");

    /////////////////////////////////////////////////////////////////////////////////////////
    public static void SetCommitCommand(DataGrid grid, ICommand? value) =>
        grid.SetValue(CommitCommandProperty, value);

    /////////////////////////////////////////////////////////////////////////////////////////
    public static ICommand? GetCommitCommand(DataGrid grid) =>
        grid.GetValue(CommitCommandProperty);

    /////////////////////////////////////////////////////////////////////////////////////////
    static CellEditCommitBehavior() =>
        CommitCommandProperty.Changed.AddClassHandler<DataGrid>(OnCommitCommandChanged);

    /////////////////////////////////////////////////////////////////////////////////////////
    private static void OnCommitCommandChanged(
        DataGrid grid, AvaloniaPropertyChangedEventArgs e)
    {
        // Detach before any attach so a reassigned command never subscribes twice; a null command
        // leaves the grid unsubscribed.
        grid.CellEditEnded -= OnCellEditEnded;
        if (e.NewValue is ICommand)
            grid.CellEditEnded += OnCellEditEnded;
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    private static void OnCellEditEnded(object? sender, DataGridCellEditEndedEventArgs e)
    {
        // Cancelled edits (Escape) also raise CellEditEnded and must not run the command.
        if (e.EditAction != DataGridEditAction.Commit)
            return;
        if (sender is not DataGrid grid)
            return;

        // Read at commit time, not captured at subscribe time, so the current bound command is
        // always the one used.
        ICommand? command = GetCommitCommand(grid);
        if (command is null)
            return;

        // Rows without a DataContext, such as a placeholder row, are skipped instead of passing
        // null to the command.
        object? parameter = e.Row?.DataContext;
        if (parameter is null)
            return;
        // CanExecute is checked with the same row so a command can refuse particular rows.
        if (!command.CanExecute(parameter))
            return;
        command.Execute(parameter);
    }
}
