namespace CongregationDirectoryManager.Core.Shared;

/// <summary>The user's answer to the update prompt.</summary>
public enum UpdatePromptChoice
{
    ApplyNow,
    ApplyOnExit,
    RemindLater,
    SkipVersion,
}
