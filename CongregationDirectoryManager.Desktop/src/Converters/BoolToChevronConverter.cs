using System.Globalization;
using Avalonia.Data.Converters;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>An expander's chevron: down while expanded, right while collapsed.</summary>
public sealed class BoolToChevronConverter : IValueConverter
{
    public static readonly BoolToChevronConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? AppIcon.ChevronDown : AppIcon.ChevronRight;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
