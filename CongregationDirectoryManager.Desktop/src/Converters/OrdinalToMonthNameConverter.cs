using System.Globalization;
using Avalonia.Data.Converters;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>A service-month ordinal (0 = September … 11 = August) as the month's name.</summary>
public sealed class OrdinalToMonthNameConverter : IValueConverter
{
    public static readonly OrdinalToMonthNameConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is int ordinal and >= 0 and < 12
            ? ServiceMonthNames.Map[ServiceMonthOrdinal.FromOrdinal(ordinal)]
            : value?.ToString();

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
