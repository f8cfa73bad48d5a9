/*
 * Keeps a list of publisher rows and one edit form whose fields mirror an ExternalPublisher
 * record. StartAdd or StartEdit stores the record as a baseline and copies its fields into the
 * Draft properties. Save rebuilds the record from the baseline plus those fields, adds it when its
 * Id is zero and otherwise updates it, then closes the form and refreshes. Refresh pairs each
 * publisher with the facility names it is assigned to, then rebuilds Rows and the status text.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>
/// Lists and edits publishers from other congregations who serve at prison
/// facilities, together with the facilities each one is assigned to.
/// </summary>
public sealed partial class ExternalPublishersViewModel : ObservableObject, IFormPage
{
	[ObservableProperty]
	public partial string StatusText { get; private set; } = string.Format(Strings.PrisonExternalStatusFormat, 0);

	[ObservableProperty]
	public partial bool IsEditing { get; private set; }

	[ObservableProperty]
	public partial string DraftTitle { get; private set; } = "";

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(CanSave)), NotifyCanExecuteChangedFor(nameof(SaveCommand))]
	public partial string DraftLastName { get; set; } = "";

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(CanSave)), NotifyCanExecuteChangedFor(nameof(SaveCommand))]
	public partial string DraftFirstName { get; set; } = "";

	[ObservableProperty]
	public partial string DraftCongregation { get; set; } = "";

	[ObservableProperty]
	public partial string DraftPhone { get; set; } = "";

	[ObservableProperty]
	public partial string DraftEmail { get; set; } = "";

	[ObservableProperty]
	public partial string DraftNotes { get; set; } = "";

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(HasError))]
	public partial string ErrorText { get; private set; } = "";

	public ObservableCollection<ExternalPublisherRowViewModel> Rows { get; } = new();

	/// <summary>
	/// The names are trimmed, so a name of only spaces counts as empty. The notify attributes on
	/// both name fields re-check SaveCommand on each keystroke.
	/// </summary>
	public bool CanSave => DraftLastName.Trim().Length > 0 && DraftFirstName.Trim().Length > 0;

	public bool HasError => ErrorText.Length > 0;

	public bool IsEmpty => Rows.Count == 0;

	public bool IsFormOpen => IsEditing;

	/// <summary>
	/// Record equality compares every field of the rebuilt Draft with the baseline, so typing a
	/// value and then restoring it counts as no change.
	/// </summary>
	public bool HasUnsavedChanges => IsEditing && Draft != _baseline;

	private readonly IPrisonFacilityService _service;
	private readonly IDialogService _dialogs;
	private readonly IStatusReporter _status;
	/// <summary>
	/// Holds the record being edited. Its Id and any fields the form does not show carry through
	/// into Draft and so into Save.
	/// </summary>
	private ExternalPublisher _baseline = NewDraft;

	public ExternalPublishersViewModel(IPrisonFacilityService service, IDialogService dialogs, IStatusReporter status)
	{
		ArgumentNullException.ThrowIfNull(service);
		ArgumentNullException.ThrowIfNull(dialogs);
		ArgumentNullException.ThrowIfNull(status);
		_service = service;
		_dialogs = dialogs;
		_status = status;
	}

	private ExternalPublisher Draft => _baseline with
	{
		LastName = DraftLastName,
		FirstName = DraftFirstName,
		HomeCongregation = DraftCongregation,
		Phone = DraftPhone,
		Email = DraftEmail,
		Notes = DraftNotes,
	};

	/// <summary>
	/// An Id of 0 marks an unsaved record, and Save uses it to choose add over update.
	/// </summary>
	private static ExternalPublisher NewDraft => new(0, "", "", "", "", "", "");

	public void Load()
	{
		CloseForm();
		Refresh();
	}

	[RelayCommand]
	private void StartAdd()
	{
		OpenForm(NewDraft, Strings.PrisonExternalNewCrumb);
	}

	[RelayCommand]
	private void StartEdit(ExternalPublisherRowViewModel? row)
	{
		if (row is null)
		{
			return;
		}
		var person = row.Person;
		// Nulls become empty strings here so that the baseline matches the form fields. Otherwise
		// a null Phone against an empty DraftPhone would count as an unsaved change before any
		// edit.
		OpenForm(
			person with
			{
				HomeCongregation = person.HomeCongregation ?? "",
				Phone = person.Phone ?? "",
				Email = person.Email ?? "",
				Notes = person.Notes ?? "",
			},
			person.DisplayName
		);
	}

	[RelayCommand]
	private Task CancelEditAsync() => ConfirmDiscardAsync();

	/// <summary>
	/// Closes the form, asking first when it holds unsaved input.
	/// </summary>
	private async Task ConfirmDiscardAsync()
	{
		// An unchanged form closes without a prompt. If the user declines to discard, the form
		// stays open.
		if (HasUnsavedChanges && !await PrisonFormViewModel.AskToDiscardAsync(_dialogs))
		{
			return;
		}
		CloseForm();
	}

	[RelayCommand]
	private void DeleteRow(ExternalPublisherRowViewModel? row)
	{
		if (row is null)
		{
			return;
		}
		// The person's facility assignments go with them (cascade).
		_service.DeleteExternalPublisher(row.Person.Id);
		Refresh();
		// The row object keeps its DisplayName after Refresh has cleared Rows, so it can still
		// name the deleted person.
		_status.Report(StatusSeverity.Info, string.Format(Strings.DeletedStatusFormat, row.DisplayName));
	}

	[RelayCommand(CanExecute = nameof(CanSave))]
	private void Save()
	{
		// The record is captured once, so the status message after closing shows the values that
		// were saved.
		var person = Draft;
		try
		{
			if (person.Id == 0)
			{
				_service.AddExternalPublisher(person);
			}
			else
			{
				_service.UpdateExternalPublisher(person);
			}
		}
		catch (PrisonMinistryException ex)
		{
			// On a service error, the form stays open with the user's input and shows the message.
			ErrorText = ex.Message;
			return;
		}
		CloseForm();
		Refresh();
		_status.Report(StatusSeverity.Info, string.Format(Strings.PrisonExternalSavedFormat, person.DisplayName));
	}

	private void OpenForm(ExternalPublisher draft, string title)
	{
		_baseline = draft;
		DraftTitle = title;
		DraftLastName = draft.LastName;
		DraftFirstName = draft.FirstName;
		DraftCongregation = draft.HomeCongregation ?? "";
		DraftPhone = draft.Phone ?? "";
		DraftEmail = draft.Email ?? "";
		DraftNotes = draft.Notes ?? "";
		ErrorText = "";
		IsEditing = true;
	}

	private void CloseForm()
	{
		IsEditing = false;
		ErrorText = "";
	}

	private void Refresh()
	{
		// One pass over the assignments, grouped by worker.
		var slotsFor = new Dictionary<int, List<string>>();
		foreach (var facility in _service.ListFacilities())
		{
			foreach (var assignment in _service.ListAssignments(facility.Id))
			{
				// Skips assignments that have no external publisher.
				if (assignment.ExternalPublisherId is not int id)
				{
					continue;
				}
				if (!slotsFor.TryGetValue(id, out var slots))
				{
					slotsFor[id] = slots = [];
				}
				// For example, a publisher assigned at facilities A and B gets ["A", "B"] in
				// facility listing order. Two assignments at the same facility add that name
				// twice.
				slots.Add(facility.Name);
			}
		}
		Rows.Clear();
		foreach (var person in _service.ListExternalPublishers())
		{
			Rows.Add(new ExternalPublisherRowViewModel(
				person,
				slotsFor.GetValueOrDefault(person.Id) ?? []));
		}
		// IsEmpty is computed from Rows and has no generated notification, so it is raised by hand
		// after the rebuild.
		OnPropertyChanged(nameof(IsEmpty));
		StatusText = string.Format(Strings.PrisonExternalStatusFormat, Rows.Count);
	}
}
