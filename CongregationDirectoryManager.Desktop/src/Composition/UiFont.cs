using System;
using System.IO;

namespace CongregationDirectoryManager.Desktop.Composition;

/// <summary>
/// Picks the app's default UI font family name once, when the type is first used:
/// <c>Segoe UI Variable Text</c> when <c>SegUIVar.ttf</c> is present in the system Fonts
/// directory, otherwise <c>Segoe UI</c>.
/// </summary>
internal static class UiFont
{
    private const string VariableFontFile = "SegUIVar.ttf";

    /// <summary>
    /// Evaluated once in the static initializer; a font installed later is not seen until restart.
    /// </summary>
    public static string DefaultFamilyName { get; } =
        IsVariableFontInstalled()
          ? "Segoe UI Variable Text"
          : "Segoe UI";

    private static bool IsVariableFontInstalled()
    {
        string fonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
        // GetFolderPath returns an empty string when the folder can't be resolved, so the empty
        // check stops the lookup from falling back to a relative path.
        return !string.IsNullOrEmpty(fonts)
            && File.Exists(Path.Combine(fonts, VariableFontFile));
    }
}
