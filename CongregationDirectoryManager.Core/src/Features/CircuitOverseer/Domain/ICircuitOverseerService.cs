/*
 * Reads and writes a single circuit overseer contact; Empty, with all four fields null, stands for
 * a contact that has no stored details.
 */
namespace CongregationDirectoryManager.Core.Features.CircuitOverseer.Domain;

public interface ICircuitOverseerService
{
    CircuitOverseerContact Get();

    Task SetAsync(CircuitOverseerContact contact, CancellationToken cancellationToken = default);
}

public sealed record CircuitOverseerContact(string? Name, string? Phone, string? Email, string? Address)
{
    public static CircuitOverseerContact Empty { get; } = new(Name: null, Phone: null, Email: null, Address: null);
}
