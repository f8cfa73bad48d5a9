/*
 * Builds the cells for the outsiders table's period columns. Each primary or secondary factory
 * pairs a row property path with a template key and hands both to BuildCell, which binds a
 * ContentControl to that period and gives it the named data template. Both periods share the same
 * five templates, so only the bound path tells their cells apart.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;

namespace CongregationDirectoryManager.Desktop.Features.Outsiders.Views;

public partial class OutsidersView : UserControl
{
    /// <summary>
    /// The table's rows expose their two periods under these properties; the paths are bound
    /// relative to the row's DataContext, so renaming a property breaks every cell of its period.
    /// </summary>
    private const string PrimaryRowPath = "Period1";
    private const string SecondaryRowPath = "Period2";

    /// <summary>
    /// Primary cells show the row's Period1 object through the shared templates.
    /// </summary>
    private Control BuildPrimaryResponsibleCell() => BuildCell(PrimaryRowPath, "OutGridResponsibleCell");

    private Control BuildPrimaryResultCell() => BuildCell(PrimaryRowPath, "OutGridResultCell");

    private Control BuildPrimaryDateCell() => BuildCell(PrimaryRowPath, "OutGridDateCell");

    private Control BuildPrimaryNotesCell() => BuildCell(PrimaryRowPath, "OutGridNotesCell");

    private Control BuildPrimaryDeadlineCell() => BuildCell(PrimaryRowPath, "OutGridDeadlineCell");

    /// <summary>
    /// Secondary cells reuse the same template keys as the primary cells, so a template edit
    /// changes both periods.
    /// </summary>
    private Control BuildSecondaryResponsibleCell() => BuildCell(SecondaryRowPath, "OutGridResponsibleCell");

    private Control BuildSecondaryResultCell() => BuildCell(SecondaryRowPath, "OutGridResultCell");

    private Control BuildSecondaryDateCell() => BuildCell(SecondaryRowPath, "OutGridDateCell");

    private Control BuildSecondaryNotesCell() => BuildCell(SecondaryRowPath, "OutGridNotesCell");

    private Control BuildSecondaryDeadlineCell() => BuildCell(SecondaryRowPath, "OutGridDeadlineCell");

    private Control BuildCell(string path, string templateKey)
    {
        var cell = new ContentControl();
        // The binding sets Content to the period object itself, so the template sees the period as
        // its data, not the whole row.
        cell[!ContentControl.ContentProperty] = new Binding(path);
        // The "as" cast leaves the template null if the key resolves to something that is not an
        // IDataTemplate.
        cell.ContentTemplate = this.FindResource(templateKey) as IDataTemplate;
        return cell;
    }
}
