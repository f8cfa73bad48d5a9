using CommunityToolkit.Mvvm.ComponentModel;

using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>
/// Editable details of one contact person in a facility form. The section
/// title and the placeholder for the person's title are fixed when the
/// form is created.
/// </summary>
public sealed partial class FacilityPersonFormViewModel : ObservableObject
{
	[ObservableProperty]
	public partial string Name { get; set; } = "";

	[ObservableProperty]
	public partial string PersonTitle { get; set; } = "";

	[ObservableProperty]
	public partial string Phone { get; set; } = "";

	[ObservableProperty]
	public partial string Email { get; set; } = "";

	public string SectionTitle { get; }

	public string TitlePlaceholder { get; }

	/// <summary>
	/// Both texts are set only here and cannot change, so one form instance belongs to one contact
	/// section for its whole life.
	/// </summary>
	public FacilityPersonFormViewModel(string sectionTitle, string titlePlaceholder)
	{
		SectionTitle = sectionTitle;
		TitlePlaceholder = titlePlaceholder;
	}

	/// <summary>
	/// Null contact fields become empty strings, so the bound text fields never hold null.
	/// </summary>
	internal void Fill(FacilityContact contact)
	{
		Name = contact.Name ?? "";
		PersonTitle = contact.Title ?? "";
		Phone = contact.Phone ?? "";
		Email = contact.Email ?? "";
	}
}
