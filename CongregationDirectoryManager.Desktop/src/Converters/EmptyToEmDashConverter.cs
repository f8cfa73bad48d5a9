using System.Globalization;
using Avalonia.Data.Converters;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>Shows an em dash in place of a missing or blank value.</summary>
public sealed class EmptyToEmDashConverter : IValueConverter
{
    public static readonly EmptyToEmDashConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var text = value is IFormattable f ? f.ToString(null, culture) : value?.ToString();
        return string.IsNullOrWhiteSpace(text) ? "—" : text;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
