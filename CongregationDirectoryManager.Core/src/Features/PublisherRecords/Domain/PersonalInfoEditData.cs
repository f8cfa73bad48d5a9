using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Editierbare Personaldaten eines Verkündigers-Formulars.
/// </summary>
public sealed record PersonalInfoEditData(
    int ServiceYear,
    string PersonName,
    string DateOfBirth,
    string DateOfBaptism,
    Gender? Gender,
    HopeDesignation? Hope,
    AppointmentType Appointments,
    string TotalRemarks);
