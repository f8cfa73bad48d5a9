/*
 * Builds a throwaway test environment: a new temp directory holding a migrated SQLite database and
 * a document folder, plus the real EF-backed publisher services, all sharing one
 * CdmDbContextFactory. Dialog and status-reporter interfaces are DispatchProxy fakes that look up
 * the called method's name in Answers, so a test sets what a dialog returns before it runs the
 * command that opens it. The constructor creates the given service year and makes it active before
 * it builds the list view model, so the list starts on that year. Dispose deletes the whole
 * directory, with the database and stored documents in it.
 */
using System.Reflection;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Documents.S21;
using Xunit;

namespace CongregationDirectoryManager.Tests.Publishers;

/// <summary>
/// A temporary migrated SQLite file with the publisher services and view models joined as
/// AddCdmDesktopServices joins them; dialogs answer from <see cref="Answers"/>.
/// </summary>
internal sealed class PublisherHost : IDisposable
{
    /// <summary>
    /// Each host gets its own uniquely named temp directory, so tests never share a database file.
    /// </summary>
    public readonly string Directory = System.IO.Directory.CreateTempSubdirectory("cdm-pub-").FullName;
    public readonly CdmDbContextFactory Factory;
    public readonly EfActiveServiceYearProvider Years;
    public readonly DbPublisherRepository Repository;
    public readonly EfPublisherEditService Edit;
    public readonly EfPublisherTransferService Transfers;
    public readonly EfPublisherRemovalService Removal;
    public readonly EfServiceYearService ServiceYears;
    public readonly EfContactInfoStore Contacts;
    public readonly EfDocumentService Documents;
    public readonly DbGroupManagementService Groups;
    public readonly EfSettingsStore Settings;
    /// <summary>
    /// Answers are keyed by the bare method name, so overloads share one entry; the function
    /// receives the call's argument array and returns the call's result.
    /// </summary>
    public readonly Dictionary<string, Func<object?[], object?>> Answers = [];
    /// <summary>
    /// Filled by the Report answer set in the constructor; tests assert it stays empty to show that
    /// no status message was raised.
    /// </summary>
    public readonly List<string> Status = [];
    public readonly IDialogService Dialogs;
    public readonly IStatusReporter Reporter;
    public readonly PublisherListViewModel List;

    public PublisherHost(int year = 2025)
    {
        // With pooling off, no pooled connection keeps the database file open when Dispose deletes
        // the directory.
        Factory = new CdmDbContextFactory($"Data Source={Path.Combine(Directory, "cdm.db")};Pooling=False");
        // The schema must exist before any store below reads or writes.
        Factory.EnsureMigrated();
        Settings = new EfSettingsStore(Factory);
        Years = new EfActiveServiceYearProvider(Factory, Settings);
        Repository = new DbPublisherRepository(Factory, Years);
        Edit = new EfPublisherEditService(Factory);
        Transfers = new EfPublisherTransferService(Factory);
        Removal = new EfPublisherRemovalService(Factory);
        ServiceYears = new EfServiceYearService(Factory);
        Contacts = new EfContactInfoStore(Factory);
        Documents = new EfDocumentService(Factory, new LocalDocumentFileStore(Path.Combine(Directory, "docs")));
        Groups = new DbGroupManagementService(Factory);
        Dialogs = Fake<IDialogService>();
        Reporter = Fake<IStatusReporter>();
        // Report's second argument (index 1) is cast to string and recorded; a non-string there
        // would throw here.
        Answers["Report"] = a => { Status.Add((string)a[1]!); return null; };
        // The year has to exist before it can be made active, and both must happen before List is
        // built on the active year.
        ServiceYears.CreateYear(year);
        Years.SetActiveYear(year);
        List = new PublisherListViewModel(Repository, new RootDirectory(Directory), Dialogs, Reporter, Settings,
            Years, Edit, new KartotekaExportService(Factory));
    }

    /// <summary>Adds a publisher through the edit service and returns its key.</summary>
    public string Add(string name, int? group = null, AppointmentType appointments = AppointmentType.None) =>
        Edit.AddPublisher(new AddPublisherRequest(Years.ActiveYear, name, "1980-01-01", "2000-01-01", Gender.Male, null,
            appointments, group, false, null, null)).PublisherKey;

    /// <summary>Reloads the list and selects the publisher.</summary>
    public async Task<PublisherListRow> SelectAsync(string key)
    {
        // A year change starts its own load; without the UI thread's context the two would run at once.
        while (List.LoadCommand.IsRunning) await Task.Delay(10);
        // Reloading from the database makes the row reflect everything earlier steps saved.
        await List.LoadCommand.ExecuteAsync(null);
        // Fails at once if the key is not in the loaded list, for example a deleted publisher
        // while deleted ones are hidden.
        Assert.True(List.TrySelectByKey(key));
        return List.SelectedRow!;
    }

    /// <summary>
    /// Built around the shared List, so its commands act on whichever row List has selected; the
    /// navigator and outsider service are inert fakes.
    /// </summary>
    public PersonalDataViewModel PersonalData() =>
        new(List, Repository, Contacts, Reporter, Dialogs, Documents, Fake<Core.Features.Documents.Domain.IDocumentsNavigator>(),
            Transfers, Removal, Fake<Core.Features.Outsiders.Domain.IOutsiderService>());

    /// <summary>
    /// The result is wrapped in Task&lt;T&gt;, and the proxy's return is cast to the method's
    /// declared type, so T must match exactly: a dialog returning Task&lt;int?&gt; needs
    /// Answer&lt;int?&gt;, not Answer&lt;int&gt;.
    /// </summary>
    public void Answer<T>(string method, T result) => Answers[method] = _ => Task.FromResult(result);

    /// <summary>An interface answered from <see cref="Answers"/> by method name, else with a default value.</summary>
    public T Fake<T>() where T : class
    {
        // DispatchProxy creates the Proxy instance itself, so Host can only be set after creation.
        var fake = DispatchProxy.Create<T, Proxy>();
        ((Proxy)(object)fake).Host = this;
        return fake;
    }

    public void Dispose() => System.IO.Directory.Delete(Directory, recursive: true);

    public class Proxy : DispatchProxy
    {
        /// <summary>
        /// Null until Fake assigns it.
        /// </summary>
        public PublisherHost Host = null!;

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            // A registered answer wins whatever the return type is.
            if (Host.Answers.TryGetValue(method!.Name, out var answer)) return answer(args!);
            Type type = method.ReturnType;
            // A plain Task gets a completed task, so an awaited call with no answer finishes at
            // once.
            if (type == typeof(Task)) return Task.CompletedTask;
            // Task<T> is only known at run time, so Task.FromResult<T> is built by reflection with
            // T's default: Task<bool> yields false, Task<string?> yields null.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                Type inner = type.GenericTypeArguments[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(inner)
                    .Invoke(null, [inner.IsValueType ? Activator.CreateInstance(inner) : null]);
            }

            // Other value types get their default; void and reference types get null.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
