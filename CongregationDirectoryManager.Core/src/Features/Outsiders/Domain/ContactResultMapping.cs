namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>
/// Conversions between the tri-state <see cref="ContactResult"/> and the <c>bool?</c>
/// <c>ContactSucceeded</c> flag shared by both contact periods:
/// <c>true</c> = Úspech, <c>false</c> = Neúspech, <c>NULL</c> = Neuvedené.
/// </summary>
public static class ContactResultMapping
{
    /// <summary>
    /// A null flag reads as NotAttempted, the same value ToFlag turns back into null.
    /// </summary>
    public static ContactResult FromFlag(bool? contactSucceeded) =>
        contactSucceeded switch
        {
            true => ContactResult.Succeeded,
            false => ContactResult.Failed,
            _ => ContactResult.NotAttempted,
        };

    /// <summary>
    /// Anything but Succeeded or Failed, including NotAttempted and undefined enum values, becomes
    /// null and reads back through FromFlag as NotAttempted.
    /// </summary>
    public static bool? ToFlag(ContactResult result) => result switch
    {
        ContactResult.Succeeded => true,
        ContactResult.Failed => false,
        _ => null,
    };
}
