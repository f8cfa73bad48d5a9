namespace CongregationDirectoryManager.Core.Features.Settings.Domain;

/// <summary>The kartoteka's tabs, by their index in the tab strip.</summary>
public enum KartotekaTab
{
    PersonalData = 0,
    Documents = 1,
}
