using Avalonia;
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Controls;

/// <summary>
/// Section banner showing a title and an optional description. The description line is
/// hidden while it is empty.
/// </summary>
public partial class PageHeader : UserControl
{
    /// <summary>
    /// A null Title still leaves the heading TextBlock visible. Only the description line is
    /// hidden.
    /// </summary>
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<PageHeader, string?>(nameof(Title));

    public static readonly StyledProperty<string?> DescriptionProperty =
        AvaloniaProperty.Register<PageHeader, string?>(nameof(Description));

    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Whitespace-only text is not empty, so it still shows the description line.
    /// </summary>
    public string? Description
    {
        get => GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    public PageHeader()
    {
        InitializeComponent();
    }
}
