using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>A linked publisher, outsider or facility shown as a removable chip.</summary>
public sealed partial class DocumentPersonChipViewModel : ObservableObject
{
    private readonly Func<LinkTarget, Task> _onRemove;

    public DocumentPersonChipViewModel(LinkTarget target, Func<LinkTarget, Task> onRemove)
    {
        ArgumentNullException.ThrowIfNull(target);
        ArgumentNullException.ThrowIfNull(onRemove);
        Target = target;
        _onRemove = onRemove;
    }

    public LinkTarget Target { get; }

    public string DisplayName => Target.DisplayName;

    /// <summary>"Jan Kowalski" gives "JK"; a one-word name gives its first letter.</summary>
    public string Initials => string.Concat(DisplayName.Split(' ', StringSplitOptions.RemoveEmptyEntries)
        .Take(2).Select(w => char.ToUpperInvariant(w[0])));

    public string Tooltip => DisplayName;

    public bool IsOutsider => Target.Kind == LinkTargetKind.Outsider;

    public bool IsFacility => Target.IsFacility;

    public bool IsMissing => Target.IsMissing;

    /// <summary>The chip never removes itself; the owner's callback does.</summary>
    [RelayCommand]
    private Task RemoveAsync() => _onRemove(Target);
}
