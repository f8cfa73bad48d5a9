namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>One line of the search help: an example query and what it finds.</summary>
public sealed record SearchSyntaxHelpRow(string Example, string Description);
