/*
 * Holds one string whose reassignment raises a property-change notification; the constructor sets
 * its starting value.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

public sealed partial class EditableTextItem : ObservableObject
{
    public EditableTextItem(string value)
    {
        Value = value;
    }

    [ObservableProperty] private string _value;
}
