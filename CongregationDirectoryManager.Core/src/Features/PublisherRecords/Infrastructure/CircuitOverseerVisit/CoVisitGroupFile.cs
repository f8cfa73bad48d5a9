/*
 * Pairs a CoVisitFile with an integer Number in one immutable record.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

public sealed record CoVisitGroupFile(int Number, CoVisitFile File);
