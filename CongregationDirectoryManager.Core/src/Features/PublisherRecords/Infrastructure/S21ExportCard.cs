/*
 * Immutable records that carry one S21 card and its monthly rows from the mappers to
 * S21DocumentWriter.
 */
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

public sealed record S21ExportCard(
    string PersonName,
    string DateOfBirth,
    string DateOfBaptism,
    Gender? Gender,
    string ServiceYearLabel,
    HopeDesignation? Hope,
    AppointmentType Appointments,
    string TotalRemarks,
    S21FormVersion FormVersion,
    IReadOnlyList<S21ExportMonth> Months);

/// <summary>
/// ServiceMonthOrdinal is turned back into a month row with ServiceMonthOrdinal.FromOrdinal when
/// the card is written.
/// </summary>
public sealed record S21ExportMonth(
    int ServiceMonthOrdinal,
    Domain.ServiceParticipation Participation,
    string BibleStudies,
    bool AuxiliaryPioneer,
    int? Hours,
    string Remarks);
