using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>
/// Lets only rows of the bound property's type reach it from a list that also holds group headers:
/// selecting a header leaves the selected row as it was.
/// </summary>
public sealed class SelectedRowFilterConverter : IValueConverter
{
    public static readonly SelectedRowFilterConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is null || targetType.IsInstanceOfType(value) ? value : BindingOperations.DoNothing;
}
