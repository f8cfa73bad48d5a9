using System.Globalization;
using Avalonia.Data.Converters;
using CongregationDirectoryManager.Core.Localization;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>A publisher's appointment flags as one chip label each, in a fixed order.</summary>
public sealed class AppointmentsToChipsConverter : IValueConverter
{
    public static readonly AppointmentsToChipsConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not AppointmentType appointments)
        {
            return Array.Empty<string>();
        }

        var chips = new List<string>();
        if (appointments.HasFlag(AppointmentType.Elder)) chips.Add(Strings.AppointmentElder);
        if (appointments.HasFlag(AppointmentType.MinisterialServant)) chips.Add(Strings.AppointmentMinisterialServant);
        if (appointments.HasFlag(AppointmentType.SpecialPioneer)) chips.Add(Strings.AppointmentSpecialPioneer);
        if (appointments.HasFlag(AppointmentType.RegularPioneer)) chips.Add(Strings.AppointmentRegularPioneer);
        if (appointments.HasFlag(AppointmentType.FieldMissionary)) chips.Add(Strings.AppointmentFieldMissionary);
        return chips;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
