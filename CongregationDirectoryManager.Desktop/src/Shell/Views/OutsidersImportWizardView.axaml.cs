using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

/// <summary>
/// Wizard UserControl for the outsiders-import flow. The hosting code supplies the
/// callback fired when the user cancels or the wizard asks to be closed.
/// </summary>
public partial class OutsidersImportWizardView : UserControl
{
    private OutsidersImportWizardViewModel? _viewModel;
    private Action? _cancelCallback;

    public OutsidersImportWizardView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    public void SetCancelCallback(Action cancelCallback) => _cancelCallback = cancelCallback;

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Detach from the previous view model first, so a replaced DataContext no longer triggers
        // the host callback and reassigning the same one does not subscribe twice.
        if (_viewModel is not null)
        {
            _viewModel.WizardCloseRequested -= OnWizardCloseRequested;
            _viewModel = null;
        }

        if (DataContext is OutsidersImportWizardViewModel vm)
        {
            _viewModel = vm;
            vm.WizardCloseRequested += OnWizardCloseRequested;
        }
    }

    /// <summary>
    /// Close requests from the view model share the Cancel path; nothing happens until
    /// SetCancelCallback is called.
    /// </summary>
    private void OnWizardCloseRequested(object? sender, EventArgs e) => _cancelCallback?.Invoke();

    /// <summary>
    /// Fires on the user's explicit "Cancel" click.
    /// </summary>
    private void OnCancelClick(object? sender, RoutedEventArgs e) => _cancelCallback?.Invoke();
}
