/*
 * Declares the prison ministry store in five groups: facilities, external publishers, facility
 * assignments, inmates and monthly counts. Each Add returns the stored entity. Assignments and
 * inmates are listed per facility, and monthly counts per facility and service year. A count is
 * cleared by facility, year and month ordinal. An assignment's update can change only its permit
 * expiry and coordinator flag. The congregation publishers offered for assignment are listed per
 * service year.
 */
namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>
/// The prison ministry's store: facilities, external publishers, assignments, inmates and
/// monthly counts. Rule violations throw <see cref="PrisonMinistryException"/>.
/// </summary>
public interface IPrisonFacilityService
{
    IReadOnlyList<PrisonFacility> ListFacilities();
    PrisonFacility AddFacility(PrisonFacility facility);
    void UpdateFacility(PrisonFacility facility);
    void DeleteFacility(int facilityId);

    IReadOnlyList<ExternalPublisher> ListExternalPublishers();
    ExternalPublisher AddExternalPublisher(ExternalPublisher person);
    void UpdateExternalPublisher(ExternalPublisher person);
    void DeleteExternalPublisher(int externalPublisherId);

    IReadOnlyList<FacilityAssignment> ListAssignments(int facilityId);
    IReadOnlyList<CongregationPublisherOption> ListCongregationPublishers(int serviceYear);
    FacilityAssignment Assign(NewFacilityAssignment assignment);
    void UpdateAssignment(int assignmentId, DateOnly? permitValidUntil, bool isCoordinator);
    void RemoveAssignment(int assignmentId);

    IReadOnlyList<Inmate> ListInmates(int facilityId);
    Inmate AddInmate(Inmate inmate);
    void UpdateInmate(Inmate inmate);
    void DeleteInmate(int inmateId);

    IReadOnlyList<FacilityMonthlyCount> ListMonthlyCounts(int facilityId, int serviceYear);
    void SetMonthlyCount(FacilityMonthlyCount count);
    void ClearMonthlyCount(int facilityId, int serviceYear, int monthOrdinal);
}
