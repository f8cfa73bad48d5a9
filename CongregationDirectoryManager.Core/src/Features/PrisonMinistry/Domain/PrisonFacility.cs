namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>
/// A correctional facility served by the prison ministry. It is a separate entity
/// with its own minimal contract. Contact data is inline (director and contact
/// person as <see cref="FacilityContact"/>), with no separate contact table.
/// </summary>
public sealed record PrisonFacility(
    int Id,
    string Name,
    string Street,
    string PostalCode,
    string City,
    string Phone,
    string Email,
    FacilityContact Director,
    FacilityContact ContactPerson,
    string Notes);
