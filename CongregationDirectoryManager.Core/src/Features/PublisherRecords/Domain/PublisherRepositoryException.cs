/*
 * Declares a sealed exception type whose only constructor pairs a message with its causing
 * exception.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Thrown on a publisher-repository failure.</summary>
public sealed class PublisherRepositoryException : Exception
{
    /// <summary>
    /// Passes both arguments to the base constructor, so InnerException always holds the underlying
    /// cause.
    /// </summary>
    public PublisherRepositoryException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
