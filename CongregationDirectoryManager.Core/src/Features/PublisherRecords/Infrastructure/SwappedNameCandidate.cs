namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// A group of 2+ records sharing the same Date of Birth and Date of Baptism where
/// their normalized display names are anagrams of each other (same letters, different
/// arrangement — e.g. "A & B" ↔ "B & A"). Surfaces as a sub-resolution
/// for the customer to inspect individually (unlike exact duplicates, which auto-resolve
/// in priority order). Pairwise: a group of N records with swapped names produces
/// N*(N-1)/2 candidates.
/// </summary>
public sealed record SwappedNameCandidate(
    string PairKey,
    string DisplayNameA,
    string DisplayNameB,
    string IdentityHashA,
    string IdentityHashB,
    string? SharedDateOfBirth,
    string? SharedDateOfBaptism);
