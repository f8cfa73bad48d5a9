using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>Gemeinsame Grundlage der Dialog-Formulare (Anstalt, Verlaufsstand,
/// Listenanteilnehmer): Titel/Breadcrumb, Fehlertext, Speichern/Abbruch-Verdrahtung und
/// Verwerfen-Rückfrage. Abgeleitete Klassen halten ihre Felder als Tipp-Property und
/// übernehmen die Whitespace-Trim-Regeln; Domänenfehler beim Übernehmen erscheinen
/// als Fehlertext.</summary>
public abstract partial class PrisonFormViewModel(string parentCrumb, string title, Func<Task> cancel, Func<Task>? delete = null) : ObservableObject
{
    /// <summary>
    /// Setting ErrorText also raises HasError, so the error banner's visibility follows the text.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    public partial string ErrorText { get; private set; } = "";

    /// <summary>Elternbezug der Breadcrumb-Headerzeile, z. B. das Anstaltsblatt.</summary>
    public string ParentCrumb { get; } = parentCrumb ?? throw new ArgumentNullException(nameof(parentCrumb));

    public string Title { get; } = title ?? throw new ArgumentNullException(nameof(title));

    /// <summary>
    /// Cancel is required, unlike delete. Every form can be cancelled, and cancel runs the callback
    /// as given.
    /// </summary>
    private readonly Func<Task> _cancel = cancel ?? throw new ArgumentNullException(nameof(cancel));

    public bool HasError => ErrorText.Length > 0;

    public bool ShowDelete => delete is not null;

    /// <summary>Beschriftung des Löschen-Knopfs mit Gegenstand; in der Grundlage leer.</summary>
    public virtual string DeleteLabel => "";

    /// <summary>Rückfrage vor dem Verwerfen noch ungespeicherter Änderungen beim Abbruch.</summary>
    internal static Task<bool> AskToDiscardAsync(IDialogService dialogs) => dialogs.ShowDestructiveConfirmAsync(
        Strings.PrisonDiscardTitle,
        Strings.PrisonDiscardMessage,
        Strings.PrisonDiscardConfirm,
        Strings.PrisonDiscardCancel);

    public abstract bool CanSave { get; }

    public abstract string SaveHint { get; }

    /// <summary>Ob ungespeicherte Eingaben vorliegen, die mit dem Dialog verschwinden
    /// würden.</summary>
    public abstract bool HasUnsavedChanges { get; }

    /// <summary>Übernimmt die Eingaben in die Domäne; Domänenfehler landen in
    /// <see cref="PrisonMinistryException"/>.</summary>
    protected abstract void Commit();

    /// <summary>Trim eines Tipp-Feldes; leere Eingaben zählen nicht als Angabe.</summary>
    protected static string? TrimToNull(string? text) =>
        string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    /// <summary>
    /// Derived forms must call this after every field edit. The generated SaveCommand only re-reads
    /// CanSave when NotifyCanExecuteChanged is raised, so without it the button keeps its old
    /// enabled state.
    /// </summary>
    protected void NotifySaveStateChanged()
    {
        OnPropertyChanged(nameof(CanSave));
        OnPropertyChanged(nameof(SaveHint));
        SaveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// The command is disabled whenever CanSave is false.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSave))]
    private void Save()
    {
        // Only PrisonMinistryException is turned into ErrorText. Any other exception from Commit
        // propagates out of the command.
        try
        {
            Commit();
        }
        catch (PrisonMinistryException exception)
        {
            ErrorText = exception.Message;
        }
    }

    [RelayCommand]
    private Task CancelAsync() => _cancel();

    /// <summary>
    /// Without a delete callback, this completes with nothing done. ShowDelete is false in that
    /// case, so the button is not shown.
    /// </summary>
    [RelayCommand]
    private Task DeleteAsync() => delete?.Invoke() ?? Task.CompletedTask;
}
