using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>The colour of a group member's appointment dot: elder, servant or pioneer.</summary>
public sealed class MemberDotToBrushConverter : IValueConverter
{
    public static readonly MemberDotToBrushConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value?.ToString() switch
    {
        "Elder" => Brushes.RoyalBlue,
        "Servant" => Brushes.SeaGreen,
        "Pioneer" => Brushes.DarkOrange,
        _ => Brushes.Transparent,
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
