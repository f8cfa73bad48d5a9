namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// The service year the whole app works on, shared by every view; 0 means no year is selected.
/// </summary>
public interface IActiveServiceYearProvider
{
    int ActiveYear { get; }

    /// <summary>Raised after <see cref="SetActiveYear"/> changes the value.</summary>
    event EventHandler? ActiveYearChanged;

    void SetActiveYear(int year);
}
