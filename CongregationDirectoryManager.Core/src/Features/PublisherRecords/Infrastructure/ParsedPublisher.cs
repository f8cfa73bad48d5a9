using System.Collections.Immutable;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// The structured result of parsing one S-21 PDF (AD-1/AD-3): every D-1 column — the folded
/// display name and the person's attributes. Produced by the <see cref="S21PdfParser"/>
/// adapter, which folds names at the outer edge (AD-16); the caller (the merge) supplies the
/// group structure and the D-1 Active flag.
/// </summary>
public sealed record ParsedPublisher(
    string IdentityHash,
    string DisplayName,
    string RelativeGroupPath,
    string PersonName,
    string? DateOfBirth,
    string? DateOfBaptism,
    Gender? Gender,
    int ServiceYear,
    string ServiceYearRaw,
    S21FormVersion FormVersion,
    HopeDesignation? Hope,
    AppointmentType Appointments,
    int? TotalHours,
    string? TotalRemarks,
    string SourcePdfPath,
    ImmutableArray<MonthlyRecord> Months);
