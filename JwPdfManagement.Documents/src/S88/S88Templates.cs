namespace JwPdfManagement.Documents.S88;

/// <summary>
/// Bundled S-88-P form templates, embedded as assembly resources.
/// </summary>
internal static class S88Templates
{
    private const string CurrentResource = "JwPdfManagement.Templates.S88.S-88_P.pdf";

    /// <summary>Opens the embedded template for the given version.</summary>
    internal static Stream OpenTemplate(S88FormVersion version) =>
        typeof(S88Templates).Assembly.GetManifestResourceStream(version switch
        {
            S88FormVersion.Current => CurrentResource,
            _ => throw new ArgumentOutOfRangeException(nameof(version), version, "No embedded template for this form version."),
        }) ?? throw new InvalidOperationException($"Embedded template '{(version == S88FormVersion.Current ? CurrentResource : version.ToString())}' was not found in the assembly.");
}
