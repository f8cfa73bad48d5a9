using System.Globalization;
using Avalonia.Data.Converters;
using CongregationDirectoryManager.Core.Localization;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>A publisher's hope as its label; an em dash while none is recorded.</summary>
public sealed class HopeToDisplayConverter : IValueConverter
{
    public static readonly HopeToDisplayConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        HopeDesignation.Anointed => Strings.HopeAnointed,
        HopeDesignation.OtherSheep => Strings.HopeOtherSheep,
        _ => "—",
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
