/*
 * Bridges the export wizard's view model to a close action supplied by the host: the view follows
 * DataContext changes to subscribe to the current view model's close request, and both that
 * request and the Cancel button invoke the stored callback.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class OutsidersExportWizardView : UserControl
{
    private OutsidersExportWizardViewModel? _viewModel;
    /// <summary>
    /// Stays null until SetCancelCallback is called, so a close before then does nothing.
    /// </summary>
    private Action? _cancelCallback;

    public OutsidersExportWizardView()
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
        // Unsubscribe from the previous view model so it can no longer close this view.
        if (_viewModel is not null)
        {
            _viewModel.WizardCloseRequested -= OnWizardCloseRequested;
            _viewModel = null;
        }

        if (DataContext is OutsidersExportWizardViewModel viewModel)
        {
            _viewModel = viewModel;
            viewModel.WizardCloseRequested += OnWizardCloseRequested;
        }
    }

    private void OnWizardCloseRequested(object? sender, EventArgs e)
    {
        _cancelCallback?.Invoke();
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        _viewModel?.CancelCommand.Execute(null);
        _cancelCallback?.Invoke();
    }
}
