using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Controls;

/// <summary>
/// A banner with an icon, a bold title, a message and optional actions (its content); shown only
/// while <see cref="IsOpen"/>. Styled through the "info-bar" class.
/// </summary>
public class InfoBar : ContentControl
{
    public static readonly StyledProperty<bool> IsOpenProperty = AvaloniaProperty.Register<InfoBar, bool>(nameof(IsOpen));
    public static readonly StyledProperty<AppIcon> IconProperty = AvaloniaProperty.Register<InfoBar, AppIcon>(nameof(Icon), AppIcon.Info);
    public static readonly StyledProperty<string?> TitleProperty = AvaloniaProperty.Register<InfoBar, string?>(nameof(Title));
    public static readonly StyledProperty<string?> MessageProperty = AvaloniaProperty.Register<InfoBar, string?>(nameof(Message));

    public InfoBar()
    {
        Classes.Add("info-bar");
        this[!IsVisibleProperty] = this[!IsOpenProperty];
        Template = new FuncControlTemplate<InfoBar>((bar, _) => new Border
        {
            [!Border.BackgroundProperty] = bar[!BackgroundProperty],
            [!Border.BorderBrushProperty] = bar[!BorderBrushProperty],
            [!Border.BorderThicknessProperty] = bar[!BorderThicknessProperty],
            [!Border.CornerRadiusProperty] = bar[!CornerRadiusProperty],
            [!Border.PaddingProperty] = bar[!PaddingProperty],
            Child = new DockPanel
            {
                Children =
                {
                    new FluentIcon
                    {
                        [DockPanel.DockProperty] = Dock.Left,
                        [!FluentIcon.IconProperty] = bar[!IconProperty],
                        Classes = { "info-bar-icon" },
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(0, 2, 12, 0),
                    },
                    new ContentPresenter
                    {
                        Name = "PART_ContentPresenter",
                        [DockPanel.DockProperty] = Dock.Right,
                        [!ContentPresenter.ContentProperty] = bar[!ContentProperty],
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(12, 0, 0, 0),
                    },
                    new StackPanel
                    {
                        Spacing = 2,
                        Children =
                        {
                            new TextBlock { Classes = { "info-bar-title" }, FontWeight = Avalonia.Media.FontWeight.SemiBold, [!TextBlock.TextProperty] = bar[!TitleProperty], [!IsVisibleProperty] = new Avalonia.Data.Binding(nameof(Title)) { Source = bar, Converter = Avalonia.Data.Converters.StringConverters.IsNotNullOrEmpty } },
                            new TextBlock { Classes = { "info-bar-message" }, TextWrapping = Avalonia.Media.TextWrapping.Wrap, [!TextBlock.TextProperty] = bar[!MessageProperty] },
                        },
                    },
                },
            },
        });
    }

    public bool IsOpen { get => GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

    public AppIcon Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }

    public string? Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

    public string? Message { get => GetValue(MessageProperty); set => SetValue(MessageProperty, value); }
}
