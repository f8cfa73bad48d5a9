/*
 * Code-behind for an export wizard view that follows whichever ExportWizardViewModel is its
 * DataContext and stretches a progress fill bar as Percent changes. Close requests and the cancel
 * button go to a callback the host supplies. A failures section can be collapsed, which swaps its
 * chevron icon.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using System.ComponentModel;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class ExportWizardView : UserControl
{
    private ExportWizardViewModel? _viewModel;
    private Action? _cancelCallback;
    /// <summary>
    /// Starts true, so the first toggle click collapses the failures section.
    /// </summary>
    private bool _failsOpen = true;

    public ExportWizardView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    public void SetCancelCallback(Action cancelCallback)
    {
        _cancelCallback = cancelCallback;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Unhooks the previous view model so it can no longer drive this view after the
        // DataContext changes.
        if (_viewModel is not null)
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            _viewModel.WizardCloseRequested -= OnWizardCloseRequested;
            _viewModel = null;
        }

        if (DataContext is ExportWizardViewModel viewModel)
        {
            _viewModel = viewModel;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            viewModel.WizardCloseRequested += OnWizardCloseRequested;
            // Syncs the fill at once, since Percent may already be nonzero when the view model is
            // attached.
            UpdateProgressFill();
        }
    }

    private void OnWizardCloseRequested(object? sender, EventArgs e)
    {
        _cancelCallback?.Invoke();
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ExportWizardViewModel.Percent))
        {
            UpdateProgressFill();
        }
    }

    private void UpdateProgressFill()
    {
        if (ProgressTrack is null || ProgressFill is null || _viewModel is null)
        {
            return;
        }

        var trackWidth = ProgressTrack.Bounds.Width;
        // Before layout the track has no width, so the update is retried from a SizeChanged
        // handler that unhooks itself after one call.
        if (trackWidth <= 0)
        {
            ProgressTrack.SizeChanged += OnProgressTrackSizeChanged;
            return;
        }

        var pct = Math.Clamp(_viewModel.Percent, 0, 100);
        // Example: a 200-wide track at Percent 35 gives a fill width of 70, and Percent 150 is
        // clamped to a full-width fill.
        ProgressFill.Width = trackWidth * pct / 100.0;
    }

    private void OnProgressTrackSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        if (ProgressTrack is not null)
        {
            ProgressTrack.SizeChanged -= OnProgressTrackSizeChanged;
        }

        UpdateProgressFill();
    }

    private void OnFailsToggleClick(object? sender, RoutedEventArgs e)
    {
        _failsOpen = !_failsOpen;
        if (FailsContent is not null)
        {
            FailsContent.IsVisible = _failsOpen;
        }

        if (FailsChevron is not null)
        {
            FailsChevron.Icon = _failsOpen
                ? Core.Shared.AppIcon.ChevronDown
                : Core.Shared.AppIcon.ChevronRight;
        }
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        // Runs the view model's cancel first, then notifies the host.
        _viewModel?.CancelCommand.Execute(null);
        _cancelCallback?.Invoke();
    }
}
