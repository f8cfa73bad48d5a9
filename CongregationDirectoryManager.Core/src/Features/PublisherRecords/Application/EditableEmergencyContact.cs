/*
 * Wraps an emergency contact's name and phone as observable, editable strings and builds the
 * immutable domain record from them on demand.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

public sealed partial class EditableEmergencyContact : ObservableObject
{
    public EditableEmergencyContact(string name, string phone)
    {
        Name = name;
        Phone = phone;
    }

    [ObservableProperty] public partial string Name { get; set; }
    [ObservableProperty] public partial string Phone { get; set; }

    /// <summary>
    /// Cleanup happens only here, so the bound properties keep whatever text was typed until
    /// conversion.
    /// </summary>
    public EmergencyContact ToDomain() =>
        new(Name.Trim(), PhoneNumberFormatting.Normalize(Phone));
}
