namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;

/// <summary>A publisher's address, phones, e-mails and emergency contacts.</summary>
public interface IContactInfoStore
{
    ContactInfo Get(Publisher publisher);

    void Save(Publisher publisher, ContactInfo info);
}
