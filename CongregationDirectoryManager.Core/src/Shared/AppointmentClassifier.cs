/*
 * Treats an appointment flag set as full-time when any one of the regular pioneer, special pioneer
 * or field missionary flags is set, whatever other flags it also has.
 */
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Shared;

public static class AppointmentClassifier
{
    public static bool IsFullTime(AppointmentType appointments) =>
        appointments.HasFlag(AppointmentType.RegularPioneer) ||
        appointments.HasFlag(AppointmentType.SpecialPioneer) ||
        appointments.HasFlag(AppointmentType.FieldMissionary);
}
