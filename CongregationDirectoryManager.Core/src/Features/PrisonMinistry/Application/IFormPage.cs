namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>A page that loads when shown and may hold an open form with unsaved input.</summary>
public interface IFormPage
{
    bool IsFormOpen { get; }

    bool HasUnsavedChanges { get; }

    void Load();
}
