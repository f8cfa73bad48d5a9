/*
 * Maps the app's own AppIcon values onto Material.Icons glyphs and shows them through Avalonia's
 * PathIcon by setting its Data geometry. Changing either Icon or IsFilled reruns GeometryFor,
 * which asks KindFor for the Material kind, optionally swaps it for a solid variant, and parses
 * the provider's path string into a Geometry.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Shared;
using Material.Icons;

namespace CongregationDirectoryManager.Desktop.Controls;

/// <summary>
/// Draws an <see cref="AppIcon"/> in the foreground colour, sized by the "icon-N" classes. The
/// glyph outlines come from the Material.Icons package; <see cref="AppIcon.None"/> draws nothing.
/// </summary>
public class FluentIcon : PathIcon
{
    /// <summary>
    /// The value starts at the enum default, and a changed handler fires only when the value
    /// actually changes, so Data stays unset until Icon gets a different value.
    /// </summary>
    public static readonly StyledProperty<AppIcon> IconProperty =
        AvaloniaProperty.Register<FluentIcon, AppIcon>(nameof(Icon));

    /// <summary>
    /// C# runs static field initializers before this body, so IsFilledProperty is already
    /// registered here even though it is declared further down.
    /// </summary>
    static FluentIcon()
    {
        // Both handlers rebuild Data from the current values of both properties, so Icon and
        // IsFilled can be set in either order with the same result.
        IconProperty.Changed.AddClassHandler<FluentIcon>((icon, _) => icon.Data = GeometryFor(icon.Icon, icon.IsFilled));
        IsFilledProperty.Changed.AddClassHandler<FluentIcon>((icon, _) => icon.Data = GeometryFor(icon.Icon, icon.IsFilled));
    }

    public AppIcon Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public static readonly StyledProperty<bool> IsFilledProperty =
        AvaloniaProperty.Register<FluentIcon, bool>(nameof(IsFilled));

    /// <summary>Draws the solid variant of an icon whose glyph is an outline.</summary>
    public bool IsFilled
    {
        get => GetValue(IsFilledProperty);
        set => SetValue(IsFilledProperty, value);
    }

    /// <summary>
    /// Styles look this control up as a PathIcon, so the themes and class selectors written for
    /// PathIcon also apply to it.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(PathIcon);

    /// <summary>
    /// AppIcon.None yields null, which leaves the icon empty. When filled is true, every "Outline"
    /// is removed from the kind's name and the result is parsed as a kind. For example,
    /// WarningTriangle maps to AlertOutline, becomes "Alert" and parses to the solid triangle. If
    /// no kind has the stripped name, or the name had no "Outline", the original kind is used.
    /// </summary>
    private static Geometry? GeometryFor(AppIcon icon, bool filled) =>
        icon == AppIcon.None ? null : Geometry.Parse(MaterialIconDataProvider.GetData(
            filled && Enum.TryParse<MaterialIconKind>(KindFor(icon).ToString().Replace("Outline", ""), out var solid)
                ? solid
                : KindFor(icon)));

    /// <summary>
    /// The explicit arms cover icons whose names differ from Material's, and several app icons can
    /// share one glyph. In the fallback arm, Enum.Parse throws an ArgumentException for any AppIcon
    /// that neither has an explicit arm nor matches a MaterialIconKind name exactly.
    /// </summary>
    private static MaterialIconKind KindFor(AppIcon icon) => icon switch
    {
        AppIcon.Add => MaterialIconKind.Plus,
        AppIcon.AddOutline => MaterialIconKind.PlusCircleOutline,
        AppIcon.ArrowExit => MaterialIconKind.ExitToApp,
        AppIcon.ArrowImport => MaterialIconKind.Import,
        AppIcon.ArrowMove => MaterialIconKind.ArrowAll,
        AppIcon.ArrowReturn => MaterialIconKind.KeyboardReturn,
        AppIcon.ArrowSync => MaterialIconKind.Sync,
        AppIcon.ArrowUndo => MaterialIconKind.Undo,
        AppIcon.ArrowUpload or AppIcon.Upload => MaterialIconKind.Upload,
        AppIcon.Building => MaterialIconKind.OfficeBuilding,
        AppIcon.CaretDown => MaterialIconKind.MenuDown,
        AppIcon.CaretRight => MaterialIconKind.MenuRight,
        AppIcon.CheckBox => MaterialIconKind.CheckboxMarked,
        AppIcon.Checkmark => MaterialIconKind.Check,
        AppIcon.CheckmarkCircle or AppIcon.Participated => MaterialIconKind.CheckCircle,
        AppIcon.ClockAlarm => MaterialIconKind.AlarmCheck,
        AppIcon.Contact => MaterialIconKind.CardAccountDetails,
        AppIcon.Dismiss => MaterialIconKind.Close,
        AppIcon.DismissCircle => MaterialIconKind.CloseCircle,
        AppIcon.NotSubmitted => MaterialIconKind.CloseCircleOutline,
        AppIcon.Document => MaterialIconKind.FileDocument,
        AppIcon.DocumentAdd => MaterialIconKind.FilePlus,
        AppIcon.DocumentArrowUp => MaterialIconKind.FileUpload,
        AppIcon.DocumentPdf or AppIcon.Pdf => MaterialIconKind.FilePdfBox,
        AppIcon.DocumentText => MaterialIconKind.FileDocumentOutline,
        AppIcon.Edit => MaterialIconKind.Pencil,
        AppIcon.PencilLine => MaterialIconKind.PencilOutline,
        AppIcon.Excel => MaterialIconKind.MicrosoftExcel,
        AppIcon.FaceSad => MaterialIconKind.EmoticonSad,
        AppIcon.Forward => MaterialIconKind.ArrowRight,
        AppIcon.FullScreenMaximize => MaterialIconKind.Fullscreen,
        AppIcon.FullScreenMinimize => MaterialIconKind.FullscreenExit,
        AppIcon.Info => MaterialIconKind.Information,
        AppIcon.List => MaterialIconKind.FormatListBulleted,
        AppIcon.LockClosed => MaterialIconKind.LockOutline,
        AppIcon.OpenExternal => MaterialIconKind.OpenInNew,
        AppIcon.PanelCollapse => MaterialIconKind.DockLeft,
        AppIcon.PanelExpand => MaterialIconKind.DockRight,
        AppIcon.Person => MaterialIconKind.Account,
        AppIcon.PersonAdd => MaterialIconKind.AccountPlus,
        AppIcon.Prohibited => MaterialIconKind.Cancel,
        AppIcon.Question => MaterialIconKind.HelpCircle,
        AppIcon.Resources => MaterialIconKind.BookOpenVariant,
        AppIcon.Restore => MaterialIconKind.BackupRestore,
        AppIcon.Scan => MaterialIconKind.Scanner,
        AppIcon.SubscriptionCheck => MaterialIconKind.CalendarCheck,
        AppIcon.Transfer => MaterialIconKind.SwapHorizontal,
        AppIcon.Trash => MaterialIconKind.Delete,
        AppIcon.Tree => MaterialIconKind.FileTree,
        AppIcon.Warning => MaterialIconKind.Alert,
        AppIcon.WarningTriangle => MaterialIconKind.AlertOutline,
        AppIcon.CollapseAll => MaterialIconKind.ArrowCollapseAll,
        AppIcon.ExpandAll => MaterialIconKind.ArrowExpandAll,
        // The rest share their name with a Material icon (Calendar, ChevronDown, Folder, Star …).
        _ => Enum.Parse<MaterialIconKind>(icon.ToString()),
    };
}
