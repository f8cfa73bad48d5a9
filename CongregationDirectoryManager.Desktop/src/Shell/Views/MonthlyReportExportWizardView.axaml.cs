/*
 * Code-behind for the export wizard view that follows whichever wizard view model is set as its
 * data context. It keeps the progress fill's width in step with the model's Percent and passes the
 * model's close request on to a host-supplied cancel callback. Each data context change detaches
 * handlers from the previous model before attaching to the new one. Until SetCancelCallback is
 * called, close and cancel requests never reach the host.
 */
using System;
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Interactivity;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class MonthlyReportExportWizardView : UserControl
{
    private MonthlyReportExportWizardViewModel? _viewModel;
    private Action? _cancelCallback;

    public MonthlyReportExportWizardView()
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
        if (_viewModel is not null)
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            _viewModel.WizardCloseRequested -= OnWizardCloseRequested;
        }

        // A data context of any other type leaves _viewModel null, so the view stays detached.
        _viewModel = DataContext as MonthlyReportExportWizardViewModel;
        if (_viewModel is not null)
        {
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _viewModel.WizardCloseRequested += OnWizardCloseRequested;
            UpdateProgressFill();
        }
    }

    private void OnWizardCloseRequested(object? sender, EventArgs e)
    {
        _cancelCallback?.Invoke();
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MonthlyReportExportWizardViewModel.Percent))
            UpdateProgressFill();
    }

    private void UpdateProgressFill()
    {
        if (ProgressTrack is null || ProgressFill is null || _viewModel is null)
            return;

        var width = ProgressTrack.Bounds.Width;
        // Before layout the track has zero width, so the fill update waits for its first size
        // change.
        if (width <= 0)
        {
            ProgressTrack.SizeChanged += OnProgressTrackSizeChanged;
            return;
        }

        // With a track 200 wide, Percent 37 gives a fill of 74, and Percent 150 clamps to 100 for
        // a full 200.
        var percent = Math.Clamp(_viewModel.Percent, 0, 100);
        ProgressFill.Width = width * percent / 100.0;
    }

    private void OnProgressTrackSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        // Unsubscribing first makes this a one-shot retry rather than a handler that runs on every
        // resize.
        ProgressTrack!.SizeChanged -= OnProgressTrackSizeChanged;
        UpdateProgressFill();
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        // The model is told to cancel before the host callback runs.
        _viewModel?.CancelCommand.Execute(null);
        _cancelCallback?.Invoke();
    }
}
