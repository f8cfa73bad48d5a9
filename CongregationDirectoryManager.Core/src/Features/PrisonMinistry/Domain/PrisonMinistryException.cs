namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>Thrown by the prison-ministry services for rule violations (missing
/// data, duplicates, out-of-range values).</summary>
public sealed class PrisonMinistryException : Exception
{
    /// <summary>
    /// Use for rule violations the caller can report to the user.
    /// </summary>
    public PrisonMinistryException(string message) : base(message) { }

    /// <summary>
    /// Keeps the underlying failure so the original cause stays visible alongside the rule message.
    /// </summary>
    public PrisonMinistryException(string message, Exception innerException) : base(message, innerException) { }
}
