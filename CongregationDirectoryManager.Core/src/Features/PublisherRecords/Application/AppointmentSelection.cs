using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>
/// UI helper that decomposes and recomposes the office and pioneer parts of an appointment. The domain
/// keeps both rules and a compact flags form for existing callers. Keep this separate from ViewModels so
/// the mutually exclusive choices stay directly testable.
/// </summary>
public static class AppointmentSelection
{
    /// <summary>
    /// When both office flags are set, Elder wins and the other flag is dropped.
    /// </summary>
    public static OfficeAppointment OfficeOf(AppointmentType appointments) =>
        appointments.HasFlag(AppointmentType.Elder) ? OfficeAppointment.Elder
            : appointments.HasFlag(AppointmentType.MinisterialServant) ? OfficeAppointment.MinisterialServant
            : OfficeAppointment.None;

    /// <summary>
    /// Priority is SpecialPioneer, then FieldMissionary, then RegularPioneer, so only one pioneer
    /// choice survives the split.
    /// </summary>
    public static PioneerAppointment PioneerOf(AppointmentType appointments) =>
        appointments.HasFlag(AppointmentType.SpecialPioneer) ? PioneerAppointment.SpecialPioneer
            : appointments.HasFlag(AppointmentType.FieldMissionary) ? PioneerAppointment.FieldMissionary
            : appointments.HasFlag(AppointmentType.RegularPioneer) ? PioneerAppointment.RegularPioneer
            : PioneerAppointment.None;

    /// <summary>
    /// Yields at most one office flag and one pioneer flag, and unlisted values add nothing.
    /// Combine(OfficeOf(x), PioneerOf(x)) drops flags that lost priority.
    /// </summary>
    public static AppointmentType Combine(OfficeAppointment office, PioneerAppointment pioneer) =>
        (office switch
        {
            OfficeAppointment.Elder => AppointmentType.Elder,
            OfficeAppointment.MinisterialServant => AppointmentType.MinisterialServant,
            _ => AppointmentType.None,
        }) | (pioneer switch
        {
            PioneerAppointment.RegularPioneer => AppointmentType.RegularPioneer,
            PioneerAppointment.SpecialPioneer => AppointmentType.SpecialPioneer,
            PioneerAppointment.FieldMissionary => AppointmentType.FieldMissionary,
            _ => AppointmentType.None,
        });
}
