using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Reads the publishers and writes the edits of the kartoteka and service-report pages.</summary>
public interface IPublisherRepository
{
    /// <summary>Loads every publisher; <paramref name="includeDeleted"/> keeps soft-deleted ones.</summary>
    LoadResult LoadAll(bool includeDeleted = false);

    /// <summary>Reads one publisher again by its key.</summary>
    Publisher Reload(string publisherKey);

    /// <summary>Saves the personal data and returns the publisher's new key.</summary>
    string SavePersonalInfo(string publisherKey, PersonalInfoEditData data);

    void SaveMonth(string publisherKey, MonthEditData data);

    void SavePioneerPeriod(string publisherKey, int serviceYear, int? startMonth, int? endMonth);

    void SaveServiceStartMonth(string publisherKey, int serviceYear, int? startMonth);

    void SetAuxiliaryPioneer(string publisherKey, int serviceYear, ServiceMonth month, bool value);

    void SetAuxiliaryPioneers(IReadOnlyList<string> publisherKeys, int serviceYear, ServiceMonth month, bool value);

    Publisher MovePublisher(string publisherKey, int? targetGroupNumber);

    void SoftDelete(string publisherKey);

    void Restore(string publisherKey);

    void HardDelete(string publisherKey);
}
