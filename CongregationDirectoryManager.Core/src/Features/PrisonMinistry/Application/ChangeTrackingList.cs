using System.Collections.ObjectModel;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>A list of picker options that reports its changes to bound controls.</summary>
public sealed class ChangeTrackingList<T>(IEnumerable<T> items) : ObservableCollection<T>(items);
