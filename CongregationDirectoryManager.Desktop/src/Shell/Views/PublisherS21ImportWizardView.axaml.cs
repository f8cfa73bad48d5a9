using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

/// <summary>
/// Wizard view for JW.org Publisher S-21 PDF file import.
/// Hosts the select-files step, the confirm-matches step and the import-result step.
/// </summary>
public partial class PublisherS21ImportWizardView : UserControl
{
    PublisherS21ImportWizardViewModel? _viewModel;
    Action? _cancelCallback;

    /// <summary>
    /// Initializes a new instance of the <see cref="PublisherS21ImportWizardView"/> class.
    /// </summary>
    public PublisherS21ImportWizardView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// Sets the callback invoked when the wizard should close.
    /// </summary>
    /// <param name="cancelCallback">Callback to close the wizard overlay.</param>
    public void SetCancelCallback(Action cancelCallback)
    {
        _cancelCallback = cancelCallback;
    }

    /// <summary>
    /// Detach from the previous view model before attaching the new one, so a replaced DataContext
    /// never keeps this view subscribed and never closes the wizard twice.
    /// </summary>
    void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (_viewModel is not null)
        {
            _viewModel.WizardCloseRequested -= OnWizardCloseRequested;
            _viewModel = null;
        }

        // Any other DataContext type, or null, leaves the view with no subscription.
        if (DataContext is PublisherS21ImportWizardViewModel viewModel)
        {
            _viewModel = viewModel;
            viewModel.WizardCloseRequested += OnWizardCloseRequested;
        }
    }

    /// <summary>
    /// Closing is routed through the same callback as Cancel; before SetCancelCallback is called,
    /// both are no-ops.
    /// </summary>
    void OnWizardCloseRequested(object? sender, EventArgs e)
    {
        _cancelCallback?.Invoke();
    }

    void OnCancelClick(object sender, RoutedEventArgs e)
    {
        _cancelCallback?.Invoke();
    }
}
