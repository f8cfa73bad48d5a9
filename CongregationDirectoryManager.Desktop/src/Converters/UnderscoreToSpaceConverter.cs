using System.Globalization;
using Avalonia.Data.Converters;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>Shows a stored name such as "Grupa_1" as "Grupa 1".</summary>
public sealed class UnderscoreToSpaceConverter : IValueConverter
{
    public static readonly UnderscoreToSpaceConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value?.ToString()?.Replace('_', ' ');

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
