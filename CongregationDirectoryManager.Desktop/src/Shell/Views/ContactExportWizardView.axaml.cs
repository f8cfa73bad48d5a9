/*
 * Hosts the contact export wizard. The view listens for close requests from the view model in its
 * DataContext, and routes both those requests and the Cancel button to the callback the host
 * supplies.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

/// <summary>The contact export wizard's panel; the host closes it on the view model's close request.</summary>
public partial class ContactExportWizardView : UserControl
{
    private ContactExportWizardViewModel? _viewModel;
    private Action? _cancelCallback;

    public ContactExportWizardView()
    {
        InitializeComponent();
        // Swapping the DataContext moves the subscription, so only the current view model can
        // close this panel.
        DataContextChanged += (_, _) =>
        {
            if (_viewModel is not null)
                _viewModel.WizardCloseRequested -= OnWizardCloseRequested;
            _viewModel = DataContext as ContactExportWizardViewModel;
            if (_viewModel is not null)
                _viewModel.WizardCloseRequested += OnWizardCloseRequested;
        };
    }

    public void SetCancelCallback(Action cancelCallback) => _cancelCallback = cancelCallback;

    private void OnWizardCloseRequested(object? sender, EventArgs e) => _cancelCallback?.Invoke();

    /// <summary>
    /// Cancelling runs the view model's cancel command first, then lets the host close the panel.
    /// </summary>
    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        _viewModel?.CancelCommand.Execute(null);
        _cancelCallback?.Invoke();
    }
}
