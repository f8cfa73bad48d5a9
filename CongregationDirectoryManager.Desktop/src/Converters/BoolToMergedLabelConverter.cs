using System.Globalization;
using Avalonia.Data.Converters;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>Tells whether an import pair was merged into one record or kept as two.</summary>
public sealed class BoolToMergedLabelConverter : IValueConverter
{
    public static readonly BoolToMergedLabelConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? "scalono" : "osobno";

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
