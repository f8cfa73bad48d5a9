using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>
/// A stored date text (dd.MM.yyyy, or yyyy-MM-dd) to a date picker's date and back as yyyy-MM-dd, the
/// form the add dialog writes (the identity hash is over the text); a cleared picker stores null.
/// Text that isn't a date leaves the picker empty.
/// </summary>
public sealed class DateOfBirthStringConverter : IValueConverter
{
    public static readonly DateOfBirthStringConverter Instance = new();
    private static readonly string[] Formats = ["dd.MM.yyyy", "yyyy-MM-dd"];

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        DateTime.TryParseExact(value?.ToString()?.Trim(), Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
            ? date
            : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        DateTime date => date.ToString(Formats[1], CultureInfo.InvariantCulture),
        null => null,
        _ => BindingOperations.DoNothing,
    };
}
