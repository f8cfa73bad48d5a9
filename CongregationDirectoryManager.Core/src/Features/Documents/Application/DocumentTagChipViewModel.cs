/*
 * Holds one tag's name and color for display as a chip, and hands that name to the owner's
 * callback when the generated remove command runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

public sealed partial class DocumentTagChipViewModel : ObservableObject
{
    private readonly Action<string> _onRemove;

    public DocumentTagChipViewModel(string name, string color, Action<string> onRemove)
    {
        ArgumentNullException.ThrowIfNull(name);
        ArgumentNullException.ThrowIfNull(onRemove);

        Name = name;
        Color = color;
        _onRemove = onRemove;
    }

    public string Name { get; }
    public string Color { get; }

    /// <summary>
    /// The toolkit generates a RemoveCommand from this method; executing it passes Name, not this
    /// chip, to the callback.
    /// </summary>
    [RelayCommand]
    private void Remove() => _onRemove(Name);
}
