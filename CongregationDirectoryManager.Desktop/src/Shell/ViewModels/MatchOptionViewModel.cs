/*
 * Wraps one candidate match for the S-21 import wizard as a selectable option; setting IsSelected
 * to true reports this option to the owning wizard.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// A duplicate-selection candidate presented as a radio-button alternative.
/// </summary>
public sealed partial class MatchOptionViewModel : ObservableObject
{
    private readonly PublisherS21ImportWizardViewModel _owner;

    /// <summary>
    /// The generated IsSelected property raises change notification and then calls
    /// OnIsSelectedChanged.
    /// </summary>
    [ObservableProperty]
    private bool _isSelected;

    public MatchOptionViewModel(
        PublisherS21ImportWizardViewModel owner,
        PublisherS21Match match,
        string label,
        string detail)
    {
        _owner = owner;
        Match = match;
        Label = label;
        Detail = detail;
    }

    public PublisherS21Match Match { get; }

    public string Label { get; }

    public string Detail { get; }

    /// <summary>
    /// An empty Detail gives false; a null Detail would throw here.
    /// </summary>
    public bool HasDetail => Detail.Length > 0;

    partial void OnIsSelectedChanged(bool value)
    {
        // Only a selection is forwarded; clearing IsSelected does not notify the owner.
        if (value)
        {
            _owner.OnMatchSelected(this);
        }
    }
}
