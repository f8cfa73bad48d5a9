using CommunityToolkit.Mvvm.ComponentModel;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// Wraps a tag in the bar above the document list: holds its name, the count
/// of documents carrying it, and whether it is switched on. Toggling one
/// notifies the owner through its callback; refreshing the color and count
/// (<see cref="Update"/>) does not touch the switch.
/// </summary>
public sealed partial class TagFilterViewModel : ObservableObject
{
    private readonly Action _onToggled;

    public TagFilterViewModel(string name, string? color, int count, Action onToggled)
    {
        // A name is required, while the color may be null for a tag without a chip color.
        ArgumentNullException.ThrowIfNull(name);
        ArgumentNullException.ThrowIfNull(onToggled);
        Name = name;
        Color = color;
        Count = count;
        _onToggled = onToggled;
    }

    /// <summary>Tag name.</summary>
    public string Name { get; }

    /// <summary>
    /// Chip color of the tag, or <c>null</c> when the tag has none.
    /// Read-only from the view's side: the owner refreshes it through <see cref="Update"/>.
    /// </summary>
    [ObservablePropertyAttribute]
    public partial string? Color { get; private set; }

    /// <summary>Documents carrying the tag.</summary>
    [ObservablePropertyAttribute]
    public partial int Count { get; private set; }

    /// <summary>
    /// Whether the tag is switched on. Changing it invokes the owner's callback.
    /// </summary>
    [ObservablePropertyAttribute]
    public partial bool IsOn { get; set; }

    /// <summary>
    /// This changes only the color and count, so refreshing tags never changes IsOn and never calls
    /// the owner's callback.
    /// </summary>
    internal void Update(string? color, int count)
    {
        Color = color;
        Count = count;
    }

    /// <summary>
    /// The generated setter raises this only when the value actually differs, so setting IsOn to
    /// its current value does not call the owner.
    /// </summary>
    partial void OnIsOnChanged(bool value) => _onToggled();
}
