/*
 * Builds the editable attendance grid shown inside MeetingAttendanceView, handed out as a data
 * template so a new grid is made for whatever data the template is applied to. The grid's rows
 * come from that data, and each cell is bound by property name to EditableMeetingViewModel: a date
 * picker, on-site and online count boxes, a read-only total and a cancelled checkbox. The
 * cancelled flag feeds back into the count boxes by disabling them, so the cells stay in step
 * through the row view model rather than through the grid.
 */
namespace CongregationDirectoryManager.Desktop.Features.MeetingAttendance.Views
{
    using global::Avalonia;
    using global::Avalonia.Controls;
    using global::Avalonia.Controls.Templates;
    using global::Avalonia.Data;
    using global::Avalonia.Input;
    using global::Avalonia.Layout;
    using global::CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
    using global::CongregationDirectoryManager.Core.Localization;

    public partial class MeetingAttendanceView : UserControl
    {
        /// <summary>
        /// The predicate accepts any data, so every use of this template yields a fresh grid from
        /// CreateMeetingGrid.
        /// </summary>
        private static IDataTemplate CreateMeetingGridTemplate() =>
            new FuncDataTemplate(_ => true, (_, _) => CreateMeetingGrid());

        private static DataGrid CreateMeetingGrid()
        {
            var grid = new DataGrid();
            grid.Classes.Add("flush");
            // An empty Binding binds ItemsSource to the current data context itself, so the
            // templated data must be the collection of rows.
            grid.Bind(DataGrid.ItemsSourceProperty, new Binding());
            // Columns are declared by hand below; with auto-generation on, the grid would add its
            // own property columns alongside them.
            grid.AutoGenerateColumns = false;
            grid.CanUserSortColumns = false;
            grid.CanUserResizeColumns = false;
            grid.IsReadOnly = false;
            grid.HeadersVisibility = DataGridHeadersVisibility.Column;
            grid.SelectionMode = DataGridSelectionMode.Single;

            // Star width lets the meeting column take whatever width the Auto-sized columns leave
            // over.
            grid.Columns.Add(new DataGridTemplateColumn
            {
                Header = Strings.MeetingColumnMeeting,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                CellTemplate = new FuncDataTemplate<EditableMeetingViewModel>((_, _) => CreateDateCell()),
            });
            // Both count columns share CreateCountCell and differ only in the bound property name;
            // nameof keeps that name in step with the view model.
            grid.Columns.Add(new DataGridTemplateColumn
            {
                Header = Strings.MeetingColumnOnSite,
                Width = DataGridLength.Auto,
                CellTemplate = new FuncDataTemplate<EditableMeetingViewModel>((_, _) => CreateCountCell(nameof(EditableMeetingViewModel.CurrentNumberOfOnSite))),
            });
            grid.Columns.Add(new DataGridTemplateColumn
            {
                Header = Strings.MeetingColumnOnline,
                Width = DataGridLength.Auto,
                CellTemplate = new FuncDataTemplate<EditableMeetingViewModel>((_, _) => CreateCountCell(nameof(EditableMeetingViewModel.CurrentNumberOfOnline))),
            });
            // The total is only displayed here; it is not edited in the grid.
            grid.Columns.Add(new DataGridTemplateColumn
            {
                Header = Strings.MeetingColumnTotal,
                Width = DataGridLength.Auto,
                CellTemplate = new FuncDataTemplate<EditableMeetingViewModel>((_, _) => CreateTotalCell()),
            });
            grid.Columns.Add(new DataGridTemplateColumn
            {
                Header = Strings.MeetingColumnCancelled,
                Width = DataGridLength.Auto,
                CellTemplate = new FuncDataTemplate<EditableMeetingViewModel>((_, _) => CreateCancelledCell()),
            });

            return grid;
        }

        private static Control CreateDateCell()
        {
            var picker = new CalendarDatePicker();
            // TwoWay writes a date picked by the user back to SessionDate on the row.
            picker.Bind(CalendarDatePicker.SelectedDateProperty,
                new Binding(nameof(EditableMeetingViewModel.SessionDate)) { Mode = BindingMode.TwoWay });
            picker.SelectedDateFormat = CalendarDatePickerFormat.Custom;
            // Shows a two-digit day and month and a four-digit year, separated by dots.
            picker.CustomDateFormatString = "dd.MM.yyyy";
            picker.HorizontalAlignment = HorizontalAlignment.Stretch;
            picker.VerticalAlignment = VerticalAlignment.Center;
            picker.Margin = new Thickness(6.0, 2.0, 6.0, 2.0);
            ToolTip.SetTip(picker, Strings.MeetingChangeDateTooltip);
            return picker;
        }

        private static Control CreateCountCell(string propertyName)
        {
            var textBox = new TextBox();
            textBox.Classes.Add("att-num");
            textBox.Width = 64.0;
            textBox.Bind(TextBox.TextProperty, new Binding(propertyName) { Mode = BindingMode.TwoWay });
            // The leading "!" negates the bound value, so the box is disabled while IsCancelled is
            // true and enabled when it is false.
            textBox.Bind(InputElement.IsEnabledProperty,
                new Binding("!" + nameof(EditableMeetingViewModel.IsCancelled)));
            return textBox;
        }

        private static Control CreateTotalCell()
        {
            var textBlock = new TextBlock();
            textBlock.Classes.Add("att-total");
            textBlock.Width = 60.0;
            textBlock.Bind(TextBlock.TextProperty,
                new Binding(nameof(EditableMeetingViewModel.TotalAttendance)) { TargetNullValue = "—" });
            return textBlock;
        }

        private static Control CreateCancelledCell()
        {
            var checkBox = new CheckBox();
            // IsChecked is defined on ToggleButton, which CheckBox derives from; TwoWay lets
            // ticking the box set IsCancelled, which then disables that row's count boxes.
            checkBox.Bind(global::Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty,
                new Binding(nameof(EditableMeetingViewModel.IsCancelled)) { Mode = BindingMode.TwoWay });
            checkBox.HorizontalAlignment = HorizontalAlignment.Center;
            checkBox.VerticalAlignment = VerticalAlignment.Center;
            ToolTip.SetTip(checkBox, Strings.MeetingCancelledTooltip);
            return checkBox;
        }

        /// <summary>
        /// Follows the same pattern as the meeting grid template: it matches any data and builds
        /// new content for each use.
        /// </summary>
        private static IDataTemplate CreateSecondaryTemplate() =>
            new FuncDataTemplate(_ => true, (_, _) => CreateSecondaryTemplateContent());
    }
}
