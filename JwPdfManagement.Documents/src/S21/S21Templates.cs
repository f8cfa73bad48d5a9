namespace JwPdfManagement.Documents.S21;

/// <summary>
/// Embedded S-21 templates. The PDFs are compiled into the assembly as
/// embedded resources, so no template file has to ship next to the
/// application.
/// </summary>
internal static class S21Templates
{
    private const string V11_23Resource = "JwPdfManagement.Templates.S21.S-21_P_v11.23.pdf";
    private const string V11_21Resource = "JwPdfManagement.Templates.S21.S-21_v11.21.pdf";

    internal static Stream OpenTemplate(S21FormVersion version)
    {
        // Unknown has no template and lands in the throwing arm, as would any value cast outside
        // the enum.
        string resource = version switch
        {
            S21FormVersion.V11_21 => V11_21Resource,
            S21FormVersion.V11_23 => V11_23Resource,
            _ => throw new ArgumentOutOfRangeException(nameof(version), version,
                "No embedded template for this form version."),
        };

        // Resource names are the default namespace plus folder path, so renaming or moving a
        // template file breaks this lookup at run time. The caller owns the returned stream and
        // must dispose it.
        return typeof(S21Templates).Assembly.GetManifestResourceStream(resource)
            ?? throw new InvalidOperationException($"Embedded template '{resource}' was not found in the assembly.");
    }
}
