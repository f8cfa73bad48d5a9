using System.Collections;
using System.Globalization;
using Avalonia.Data.Converters;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>
/// Reorders items so that a row-filling grid of parameter columns reads top to bottom, column by
/// column: with 2 columns, 1 2 3 4 5 are laid out as 1 4 / 2 5 / 3. Gaps are null items.
/// </summary>
public sealed class ColumnMajorFillConverter : IValueConverter
{
    public static readonly ColumnMajorFillConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not IEnumerable items)
        {
            return value;
        }

        var list = items.Cast<object?>().ToList();
        var columns = int.TryParse(parameter?.ToString(), out var c) && c > 0 ? c : 1;
        var rows = (list.Count + columns - 1) / columns;
        var result = new List<object?>(rows * columns);
        for (var row = 0; row < rows; row++)
        {
            for (var column = 0; column < columns; column++)
            {
                var index = column * rows + row;
                result.Add(index < list.Count ? list[index] : null);
            }
        }

        // Trailing gaps are left out so no empty cell ends the grid.
        while (result.Count > 0 && result[^1] is null)
        {
            result.RemoveAt(result.Count - 1);
        }

        return result;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
