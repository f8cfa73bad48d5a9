using System.Globalization;
using Avalonia.Data.Converters;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>
/// True for a number above zero. A binding negated with "!" hands in a bool, which passes through.
/// </summary>
public sealed class GreaterThanZeroConverter : IValueConverter
{
    public static readonly GreaterThanZeroConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        bool b => b,
        IConvertible c and not string => c.ToDouble(CultureInfo.InvariantCulture) > 0,
        _ => false,
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
