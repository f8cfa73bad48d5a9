/*
 * Shows an overlay dialog that asks for an optional month in the service year and, optionally, a
 * date for an outsider entry. It returns the choice, or null when cancelled. ShowAsync builds the
 * controls inside the overlay callback and wires every input change to a local Refresh. Refresh
 * asks context.Preview what the chosen month would affect, updates the links and later-entries
 * banners, and enables confirm only while the date is valid. Confirm and cancel both complete the
 * same TaskCompletionSource. ShowLinks and Hint build the banner contents and the wrapped hint
 * text blocks.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Dialogs
{
    internal static class RemovalDialog
    {
        private const string IsoFormat = "yyyy-MM-dd";

        public static Task<RemovalDialogResult?> ShowAsync(Window owner, RemovalDialogContext context) =>
            WindowDialogService.ShowOverlayAsync<RemovalDialogResult?>(owner, null, tcs =>
            {
                var months = new List<MonthOption> { new(null, string.Format(System.Globalization.CultureInfo.InvariantCulture, Core.Localization.Strings.RemovalMonthNoneFormat, context.ServiceYear)) };
                // Months are indices 0 to 11, each labelled together with the service year.
                for (var calendarMonth = 0; calendarMonth < 12; calendarMonth++)
                {
                    months.Add(new(calendarMonth, Core.Shared.PioneerPeriodFormatting.MonthYearLabel(calendarMonth, context.ServiceYear)));
                }

                var monthCombo = new ComboBox
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<MonthOption>((o, _) => new TextBlock { Text = o?.Label }),
                    ItemsSource = months,
                    SelectedItem = months.First(o => o.Month == context.InitialMonth),
                };
                // Starts empty and gets its text from Refresh before the dialog is shown.
                var monthHint = Hint("");

                var linksList = new StackPanel { Classes = { "tr-clear-list" } };
                var linksBanner = new Border { Classes = { "banner-info" }, IsVisible = false, Child = linksList };

                var laterText = Hint("");
                var laterBanner = new Border { Classes = { "banner-warn" }, IsVisible = false, Child = laterText };

                var toOutsiders = new CheckBox { Content = Strings.RemovalToOutsiders };
                var dateField = DialogFormParts.MakeDateField();
                dateField.Input.Text = context.Today.ToString(IsoFormat, System.Globalization.CultureInfo.InvariantCulture);
                var outsiderFields = new StackPanel { IsVisible = false };
                outsiderFields.Children.Add(DialogFormParts.Field(Strings.RemovalDateLabel, dateField.Container));
                outsiderFields.Children.Add(Hint(Strings.RemovalToOutsidersHint));

                // When editing, the button keeps its default accent style; for a new removal it is
                // restyled as danger.
                var confirm = WindowDialogService.PrimaryButton(context.IsEdit ? Strings.Save : Strings.RemovalConfirm);
                if (!context.IsEdit)
                {
                    confirm.Classes.Remove("accent");
                    confirm.Classes.Add("danger");
                }

                var cancel = WindowDialogService.SecondaryButton(Strings.Cancel);

                // Yields null both for the "none" option and when nothing is selected.
                int? SelectedMonth() => (monthCombo.SelectedItem as MonthOption)?.Month;

                void Refresh()
                {
                    // Without a month context the preview is always computed for null, even though
                    // the combo object still exists.
                    var month = context.HasMonth ? SelectedMonth() : null;
                    monthHint.Text = month == null ? Strings.RemovalMonthNoneHint : Strings.RemovalMonthHint;
                    var preview = context.Preview(month);

                    // Links are never listed when editing: an empty collection is passed, so the
                    // banner stays hidden.
                    ShowLinks(context.IsEdit ? [] : preview.LinksToClear, linksList, linksBanner);
                    laterText.Text = preview.LaterMonthsWithEntries.Count == 0
                        ? ""
                        : string.Format(Strings.TransferLaterEntriesFormat,
                            string.Join(", ", preview.LaterMonthsWithEntries.Select(o => Core.Shared.PioneerPeriodFormatting.MonthYearLabel(o, context.ServiceYear))));
                    laterBanner.IsVisible = preview.LaterMonthsWithEntries.Count > 0;

                    var toOutsidersChecked = toOutsiders.IsChecked == true;
                    outsiderFields.IsVisible = toOutsidersChecked;
                    // An unchecked box counts as valid, so confirm stays enabled. When checked,
                    // text that does not parse as yyyy-MM-dd disables confirm and shows the field
                    // error.
                    var dateValid = !toOutsidersChecked || DialogFormParts.IsValidIsoDate(DialogFormParts.TrimToNull(dateField.Input.Text));
                    dateField.Error.IsVisible = toOutsidersChecked && !dateValid;
                    dateField.Input.Classes.Set("cd-input-invalid", toOutsidersChecked && !dateValid);
                    confirm.IsEnabled = dateValid;
                }

                monthCombo.SelectionChanged += (_, _) => Refresh();
                toOutsiders.IsCheckedChanged += (_, _) => Refresh();
                DialogFormParts.Subscribe(dateField.Input, _ => Refresh());
                confirm.Click += (_, _) =>
                {
                    // This repeats the validity check, because ParseExact below throws on text
                    // that Refresh rejected.
                    if (!confirm.IsEnabled)
                    {
                        return;
                    }

                    var chosenDate = toOutsiders.IsChecked == true
                        ? System.DateOnly.ParseExact(dateField.Input.Text.Trim(), IsoFormat, System.Globalization.CultureInfo.InvariantCulture)
                        : (System.DateOnly?)null;
                    // TrySetResult makes a repeated click after completion a no-op instead of an
                    // exception.
                    tcs.TrySetResult(new RemovalDialogResult(context.HasMonth ? SelectedMonth() : null, chosenDate));
                };
                cancel.Click += (_, _) => tcs.TrySetResult(null);

                var body = new StackPanel { Spacing = 8 };
                // The intro appears only for a new removal. It names the service year when a month
                // applies, and otherwise only the person.
                if (!context.IsEdit)
                {
                    body.Children.Add(Hint(context.HasMonth
                        ? string.Format(System.Globalization.CultureInfo.InvariantCulture, Strings.RemovalIntroYearFormat, context.DisplayName, context.ServiceYear)
                        : string.Format(Strings.RemovalIntroPersonFormat, context.DisplayName)));
                }

                if (context.HasMonth)
                {
                    body.Children.Add(DialogFormParts.Field(Strings.RemovalMonthLabel, monthCombo));
                    body.Children.Add(monthHint);
                }

                body.Children.Add(linksBanner);
                body.Children.Add(laterBanner);
                // If these controls are not added, the checkbox stays unchecked, so chosenDate is
                // always null and the date never blocks confirm.
                if (!context.IsEdit && context.CanAddToOutsiders)
                {
                    body.Children.Add(toOutsiders);
                    body.Children.Add(outsiderFields);
                }

                var card = WindowDialogService.BuildSurface(context.IsEdit ? Strings.RemovalDialogEditTitle : Strings.SoftDeleteConfirmTitle, body, WindowDialogService.TwoButtonFooter(confirm, cancel));
                // Runs once before returning so the hints, banners and confirm state match the
                // initial month.
                Refresh();
                // Passes the month combo when it is shown, and the cancel button otherwise.
                return new WindowDialogService.DialogParts(card, context.HasMonth ? monthCombo : cancel, null);
            });

        private static void ShowLinks(IReadOnlyList<TransferLink> links, StackPanel list, Border banner)
        {
            // Cleared on every refresh so the list reflects only the current preview.
            list.Children.Clear();
            if (links.Count > 0)
            {
                list.Children.Add(new TextBlock { Classes = { "dialog-field-label" }, Text = Strings.TransferLinksTitle });
                foreach (var link in links)
                {
                    list.Children.Add(new TextBlock { Text = "• " + TransferDialog.Describe(link) });
                }

                list.Children.Add(Hint(Strings.RemovalLinksHint));
            }

            banner.IsVisible = links.Count > 0;
        }

        private static TextBlock Hint(string text) => new()
        {
            Classes = { "dialog-field-hint" },
            TextWrapping = TextWrapping.Wrap,
            Text = text,
        };

        /// <summary>
        /// ToString returns Label so any default text rendering matches the item template.
        /// </summary>
        private sealed record MonthOption(int? Month, string Label)
        {
            public override string ToString() => Label;
        }
    }
}
