/*
 * Holds one contact field's old and proposed value and works out which display parts to show and
 * whether the new value will be applied. NewValue and Apply are observable, and their changes
 * raise notifications for the derived flags. SetMode switches between diff and plain views, resets
 * Apply to Editable, and raises notifications for the flags that depend on the mode. ToDecision
 * packages the outcome.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

public sealed partial class ContactFieldViewModel : ObservableObject
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasNew))]
    [NotifyPropertyChangedFor(nameof(Changed))]
    [NotifyPropertyChangedFor(nameof(Editable))]
    [NotifyPropertyChangedFor(nameof(ShowNewBox))]
    [NotifyPropertyChangedFor(nameof(ShowUnchanged))]
    [NotifyPropertyChangedFor(nameof(ShowMissing))]
    [NotifyPropertyChangedFor(nameof(ShowArrow))]
    [NotifyPropertyChangedFor(nameof(EffectiveApply))]
    private string _newValue;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EffectiveApply))]
    private bool _apply;

    private bool _diffMode;

    public ContactFieldViewModel(string label, string oldValue, string newValue, bool isPhone = false)
    {
        Label = label;
        OldValue = oldValue ?? "";
        _newValue = newValue ?? "";
        // Apply starts true only when a non-blank new value exists. SetMode later overwrites it.
        _apply = HasNew;
        IsPhone = isPhone;
    }

    public string Label { get; }
    public string OldValue { get; }
    public bool IsPhone { get; }

    public bool HasNew => !string.IsNullOrWhiteSpace(NewValue);
    /// <summary>
    /// Compares trimmed values ordinally, so " 555 " equals "555", but a difference only in letter
    /// case still counts as a change.
    /// </summary>
    public bool Changed => !string.Equals(OldValue.Trim(), (NewValue ?? "").Trim(), StringComparison.Ordinal);

    /// <summary>
    /// Outside diff mode, any non-blank new value is editable. In diff mode it must also differ
    /// from the old value.
    /// </summary>
    public bool Editable => HasNew && (!_diffMode || Changed);
    public bool ShowOld => _diffMode && OldValue.Length > 0;
    public bool ShowArrow => ShowOld && HasNew;
    public bool ShowNewBox => Editable;
    public bool ShowUnchanged => _diffMode && HasNew && !Changed;
    public bool ShowMissing => !HasNew;
    public bool EffectiveApply => Apply && Editable;

    public void SetMode(bool diffMode)
    {
        _diffMode = diffMode;
        // Resetting Apply here means a mode switch discards any choice the user made for this
        // field.
        Apply = Editable;
        OnPropertyChanged(nameof(Editable));
        OnPropertyChanged(nameof(ShowOld));
        OnPropertyChanged(nameof(ShowArrow));
        OnPropertyChanged(nameof(ShowNewBox));
        OnPropertyChanged(nameof(ShowUnchanged));
        OnPropertyChanged(nameof(ShowMissing));
        OnPropertyChanged(nameof(EffectiveApply));
    }

    /// <summary>
    /// Uses EffectiveApply rather than Apply, so a field that is not editable is never applied even
    /// when Apply is true.
    /// </summary>
    public ContactFieldDecision ToDecision() => new(EffectiveApply, NewValue ?? "");
}
