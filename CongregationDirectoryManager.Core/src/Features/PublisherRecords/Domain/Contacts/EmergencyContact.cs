/*
 * Immutable name and phone pair for one emergency contact, compared by value.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;

public sealed record EmergencyContact(string Name, string Phone);
