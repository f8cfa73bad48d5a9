using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>
/// A directory kind to its position in the kind list and back; the list holds the kinds in their
/// declared order.
/// </summary>
public sealed class DirectoryKindToIndexConverter : IValueConverter
{
    public static readonly DirectoryKindToIndexConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is Enum kind ? System.Convert.ToInt32(kind, CultureInfo.InvariantCulture) : -1;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
        return value is int index && index >= 0 && enumType.IsEnum
            ? Enum.ToObject(enumType, index)
            : BindingOperations.DoNothing;
    }
}
