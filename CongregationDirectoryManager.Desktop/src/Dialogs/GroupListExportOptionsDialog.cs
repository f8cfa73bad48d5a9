/*
 * Asks for group list PDF export options in an overlay dialog built through WindowDialogService.
 * It shows a validity date picker, an include-cared-for-inactive checkbox, and a hint that
 * previews the congregation header or says it is missing. The returned task yields the built
 * options on confirm and null on cancel. A confirm with no date selected leaves the dialog open.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Picker-based dialog for <see cref="GroupListExportOptions"/>: a date picker for the
/// list-validity date and a checkbox for including cared-for inactive entries.
/// </summary>
internal static class GroupListExportOptionsDialog
{
    public static Task<GroupListExportOptions?> ShowAsync(Window owner, GroupListExportOptions initial, string? congregationHeader)
    {
        return WindowDialogService.ShowOverlayAsync<GroupListExportOptions?>(owner, null, tcs =>
        {
            // A null, empty or whitespace header shows the missing-header hint instead of the
            // preview.
            var overrideHint = new TextBlock
            {
                Classes = { "dialog-field-hint" },
                TextWrapping = TextWrapping.Wrap,
                Text = string.IsNullOrWhiteSpace(congregationHeader)
                    ? Strings.GroupListHeaderMissingHint
                    : string.Format(Strings.GroupListHeaderPreviewFormat, congregationHeader)
            };

            // The picker starts at the initial ValidFrom at midnight, since the picker works in
            // DateTime.
            var datePicker = new CalendarDatePicker
            {
                SelectedDate = initial.ValidFrom.ToDateTime(TimeOnly.MinValue),
                HorizontalAlignment = HorizontalAlignment.Left
            };

            var includeInactive = new CheckBox
            {
                Content = Strings.GroupListIncludeCaredForInactiveLabel,
                IsChecked = initial.IncludeCaredForInactive
            };

            var confirm = WindowDialogService.PrimaryButton(Strings.GroupListSavePdfAction);
            var cancel = WindowDialogService.SecondaryButton(Strings.Cancel);

            GroupListExportOptions? TryBuild()
            {
                // With no date selected there is nothing to build, so the result is null.
                if (datePicker.SelectedDate is not { } date) return null;
                return new GroupListExportOptions(
                    DateOnly.FromDateTime(date),
                    includeInactive.IsChecked == true);
            }

            void OnConfirmRequested()
            {
                var options = TryBuild();
                // A null build leaves the task pending, so the dialog stays open.
                if (options is not null) tcs.TrySetResult(options);
            }

            // The observable reports the current date at once, so confirm starts enabled or
            // disabled to match the initial selection.
            datePicker.GetObservable(CalendarDatePicker.SelectedDateProperty).Subscribe(
                new Avalonia.Reactive.AnonymousObserver<DateTime?>(date => confirm.IsEnabled = date is not null));
            confirm.Click += (_, _) => OnConfirmRequested();
            // Cancel completes with null, which is how callers tell cancel apart from a confirm.
            cancel.Click += (_, _) => tcs.TrySetResult(null);

            var formContent = new StackPanel { Spacing = 12 };
            formContent.Children.Add(overrideHint);
            formContent.Children.Add(Field(Strings.ValidFromFieldLabel, datePicker));
            formContent.Children.Add(includeInactive);

            var footerContent = WindowDialogService.TwoButtonFooter(confirm, cancel);

            var surface = WindowDialogService.BuildSurface(Strings.GroupListDialogTitle, formContent, footerContent);
            // OnConfirmRequested is handed to the service along with the date picker, so any
            // confirm route it triggers goes through the same date check.
            return new WindowDialogService.DialogParts(surface, datePicker, OnConfirmRequested);
        });
    }

    /// <summary>
    /// Unlike the shared form helper, the label is always added and uses the dialog-field-label
    /// class.
    /// </summary>
    private static StackPanel Field(string label, Control input)
    {
        var panel = new StackPanel { Spacing = 4 };
        panel.Children.Add(new TextBlock { Text = label, Classes = { "dialog-field-label" } });
        panel.Children.Add(input);
        return panel;
    }
}
