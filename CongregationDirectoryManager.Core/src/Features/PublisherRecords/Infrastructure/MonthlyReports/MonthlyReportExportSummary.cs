/*
 * Result of a monthly-report export: groups and files written, the destination folder, and
 * per-publisher load failures.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

using System.Collections.Generic;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

public sealed record MonthlyReportExportSummary(
    int GroupsExported,
    int FilesWritten,
    string DestinationFolder,
    IReadOnlyList<PublisherLoadFailure> Failures);
