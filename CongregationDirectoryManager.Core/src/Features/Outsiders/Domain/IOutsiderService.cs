namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>
/// Outsiders feature service.
/// Roster CRUD, per-period status and the deadline calculation,
/// including the manual period deadline.
/// </summary>
public interface IOutsiderService
{
    /// <summary>
    /// List and ListElders are both scoped to one service year.
    /// </summary>
    IReadOnlyList<OutsiderRow> List(int serviceYear);

    IReadOnlyList<ElderOption> ListElders(int serviceYear);

    /// <summary>
    /// The year is passed in, so the person joins that year's roster.
    /// </summary>
    Outsider AddPerson(int serviceYear, NewOutsider person);

    void UpdatePerson(Outsider person);

    /// <summary>
    /// Updates the editable period fields of an existing period row.
    /// </summary>
    void UpdatePeriod(OutsiderPeriod period);

    /// <summary>
    /// Takes only the person id, so no year is involved in the deletion.
    /// </summary>
    void Delete(int personId);

    /// <summary>
    /// Sets the manual deadline for a period. The caller may re-call with
    /// <paramref name="overrideManual"/> set to true to replace an existing
    /// manual deadline.
    /// </summary>
    int SetPeriodDeadline(int serviceYear, int period, DateOnly deadline, bool overrideManual);
}

public enum OutsidersViewMode
{
    /// <summary>
    /// Cards is the zero value and so the default view.
    /// </summary>
    Cards,
    Table,
}
