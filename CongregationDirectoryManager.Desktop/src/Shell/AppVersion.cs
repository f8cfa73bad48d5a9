namespace CongregationDirectoryManager.Desktop.Shell;

internal static class AppVersion
{
    private static string Format()
    {
        var version = typeof(AppVersion).Assembly.GetName().Version;
        return version is null ? "" : $"{version.Major}.{version.Minor}.{version.Build}";
    }

    public static string DisplayText { get; } = Format();
}
