/*
 * Immutable holder that pairs a ContactRowAction kind with a target key and a display label, all
 * fixed at construction.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

public sealed class ContactActionOption(ContactRowAction kind, string targetKey, string label)
{
    public ContactRowAction Kind { get; } = kind;
    public string TargetKey { get; } = targetKey;
    public string Label { get; } = label;
}
