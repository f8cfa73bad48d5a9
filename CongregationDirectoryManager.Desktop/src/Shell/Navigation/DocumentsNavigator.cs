/*
 * Sends other pages to the documents page. Each public method wraps the id and display name in a
 * LinkTarget of the matching kind. A fresh documents view model from the factory is then shown in
 * the shell and either pointed at that target or asked to add a document for it.
 */
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Navigation;

/// <summary>Opens the documents page on one publisher's, outsider's or facility's documents, or adds one for them.</summary>
public sealed class DocumentsNavigator(Lazy<ShellViewModel> shell, Func<DocumentsViewModel> documents) : IDocumentsNavigator
{
    public void OpenForPublisher(int publisherId, string displayName) => Open(new LinkTarget(LinkTargetKind.Publisher, publisherId, displayName));

    public void OpenForOutsider(int outsiderId, string displayName) => Open(new LinkTarget(LinkTargetKind.Outsider, outsiderId, displayName));

    public void OpenForFacility(int facilityId, string displayName) => Open(new LinkTarget(LinkTargetKind.Facility, facilityId, displayName));

    public void AddDocumentForFacility(int facilityId, string displayName) => Add(new LinkTarget(LinkTargetKind.Facility, facilityId, displayName));

    public void AddDocumentForPublisher(int publisherId, string displayName) => Add(new LinkTarget(LinkTargetKind.Publisher, publisherId, displayName));

    private void Open(LinkTarget target)
    {
        var page = documents();
        // The page is shown before it receives the target, and the Lazy shell is resolved here on
        // the first navigation.
        shell.Value.Show(page);
        page.ShowFor(target);
    }

    private void Add(LinkTarget target)
    {
        var page = documents();
        shell.Value.Show(page);
        // The add operation's task is discarded, so the call returns without waiting for it.
        _ = page.AddDocumentFor(target);
    }
}
