/*
 * Immutable contact details: an address plus arrays of phones, emails and emergency contacts.
 */
using System.Collections.Immutable;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;

public sealed record ContactInfo(
    string Address,
    ImmutableArray<string> Phones,
    ImmutableArray<string> Emails,
    ImmutableArray<EmergencyContact> EmergencyContacts)
{
    /// <summary>
    /// One shared instance whose arrays are empty rather than default.
    /// </summary>
    public static ContactInfo Empty { get; } = new(
        Address: "",
        Phones: [],
        Emails: [],
        EmergencyContacts: []);
}
