using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>Turns a tag's stored colour ("#RRGGBB" or a colour name) into a brush; gray when unreadable.</summary>
public sealed class TagColorToBrushConverter : IValueConverter
{
    public static readonly TagColorToBrushConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        new SolidColorBrush(Color.TryParse(value?.ToString(), out var color) ? color : Colors.Gray);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
