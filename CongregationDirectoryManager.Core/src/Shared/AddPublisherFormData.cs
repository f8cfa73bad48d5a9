/*
 * Holds one publisher's add-form input as an immutable record.
 */
namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// Both dates stay unparsed strings, while gender, hope and appointments use the S21 enum types.
/// </summary>
public sealed record AddPublisherFormData(
    string PersonName,
    string DateOfBirth,
    string DateOfBaptism,
    JwPdfManagement.Documents.S21.Gender Gender,
    JwPdfManagement.Documents.S21.HopeDesignation Hope,
    JwPdfManagement.Documents.S21.AppointmentType Appointments,
    string GroupPath,
    string Address,
    string Phone);
