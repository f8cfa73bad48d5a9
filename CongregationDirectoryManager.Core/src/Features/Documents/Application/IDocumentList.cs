/*
 * Bindable document list with observable rows, a settable selected row and a compact-rows flag,
 * raising property change notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

public interface IDocumentList : INotifyPropertyChanged
{
    ObservableCollection<DocumentRowViewModel> Rows { get; }

    DocumentRowViewModel? SelectedRow { get; set; }

    bool CompactRows { get; }
}
