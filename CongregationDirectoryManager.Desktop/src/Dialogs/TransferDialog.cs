namespace CongregationDirectoryManager.Desktop.Dialogs;

using Avalonia.Controls;
using Avalonia.Interactivity;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using System.Globalization;
using Media = Avalonia.Media;

/// <summary>
/// Desktop: the Transfer Out and Return to Directory dialogs. Both share one look: the date
/// field and the service month sit side by side.
///
/// - The month pickers are dropdowns of the months surrounding the entered date.
///   Transfer Out: the <see cref="MonthsBack"/> months ending at the date's.
///   Return: every month from the month after the transfer through the month of the date.
/// </summary>
internal static class TransferDialog
{
    /// <summary>ISO yyyy-MM-dd.</summary>
    private const string IsoFormat = "yyyy-MM-dd";

    /// <summary>Months offered by the Transfer Out month picker, ending at the date's month.</summary>
    private const int MonthsBack = 24;

    private sealed record MonthOption(ServiceMonthPosition Position, string Label)
    {
        public override string ToString() => Label;
    }

    private sealed record GroupOption(int? Number, string Label)
    {
        public override string ToString() => Label;
    }

    /// <summary>
    /// A month dropdown that tells picks made by the user apart from the options and
    /// selection the dialog writes into it.
    /// </summary>
    private sealed class MonthPicker
    {
        private readonly ComboBox _combo;
        private List<MonthOption> _options = [];
        private bool _updating;

        public MonthPicker(ComboBox combo)
        {
            _combo = combo;
            _combo.SelectionChanged += (_, _) =>
            {
                if (!_updating) PickedByUser?.Invoke();
            };
        }

        public event Action? PickedByUser;

        public ServiceMonthPosition? Selected => (_combo.SelectedItem as MonthOption)?.Position;

        /// <summary>
        /// Raising _updating for the whole body stops the SelectionChanged events fired by these
        /// writes from reaching PickedByUser. Only a change the user makes in the dropdown counts
        /// as a pick. The try/finally clears the flag even if a write throws.
        /// </summary>
        public void Show(List<MonthOption> options, ServiceMonthPosition selected)
        {
            _updating = true;

            try
            {
                // Re-stamp the options only when they changed, and write the selection back
                // only when it differs.
                if (!_options.SequenceEqual(options))
                {
                    _options = options;
                    _combo.ItemsSource = options;
                }

                // If the wanted position is not among the options, this is null and the selection
                // is cleared. Selected then reads null, and the confirm gate stays off.
                var option = _options.FirstOrDefault(o => o.Position == selected);
                if (!Equals(_combo.SelectedItem, option)) _combo.SelectedItem = option;
            }
            finally
            {
                _updating = false;
            }
        }
    }

    public static Task<TransferDialogResult?> ShowTransferAsync(Window owner, TransferDialogContext context)
    {
        return WindowDialogService.ShowOverlayAsync<TransferDialogResult?>(
            owner,
            null,
            tcs => BuildTransferDialog(context, tcs));
    }

    /// <summary>Fills the preview banners, hiding each one that has nothing to show.</summary>
    private static void ShowPreview(
        TransferPreview? preview,
        StackPanel linksList,
        Border linksBanner,
        TextBlock laterText,
        Border laterBanner,
        TextBlock refusalText,
        Border refusalBanner)
    {
        linksList.Children.Clear();
        var links = preview?.LinksToClear ?? [];
        if (links.Count > 0)
        {
            linksList.Children.Add(new TextBlock
            {
                Classes = { "dialog-field-label" },
                Text = Strings.TransferLinksTitle,
            });
            // Each link is shown as its own bulleted line under the title, which is added only
            // when there are links.
            foreach (var link in links) linksList.Children.Add(new TextBlock { Text = "• " + Describe(link) });
        }
        linksBanner.IsVisible = links.Count > 0;

        // A missing preview counts as having no later months, so the banner hides.
        var later = preview?.LaterMonthsWithEntries ?? [];
        laterText.Text = later.Count == 0
            ? ""
            : string.Format(Strings.TransferLaterEntriesFormat, string.Join(", ", later.Select(MonthLabel)));
        laterBanner.IsVisible = later.Count > 0;

        refusalText.Text = preview?.Refusal ?? "";
        // The banner shows for any non-null refusal, even an empty one, so visibility keys on null
        // rather than on the text.
        refusalBanner.IsVisible = preview?.Refusal is not null;
    }

    /// <summary>The text for one link the transfer clears.</summary>
    internal static string Describe(TransferLink link) => link.Kind switch
    {
        TransferLinkKind.Overseer => string.Format(Strings.TransferLinkOverseerFormat, link.Subject, link.ServiceYear),
        TransferLinkKind.Assistant => string.Format(Strings.TransferLinkAssistantFormat, link.Subject, link.ServiceYear),
        TransferLinkKind.Care => string.Format(Strings.TransferLinkCareFormat, link.Subject, link.ServiceYear),
        TransferLinkKind.Prison => string.Format(Strings.TransferLinkPrisonFormat, link.Subject),
        _ => string.Format(Strings.TransferLinkOutsiderFormat, link.Subject, link.ServiceYear),
    };

    public static Task<TransferReturnDialogResult?> ShowReturnAsync(
        Window owner,
        TransferReturnDialogContext context)
    {
        return WindowDialogService.ShowOverlayAsync<TransferReturnDialogResult?>(
            owner,
            null,
            tcs => BuildReturnDialog(context, tcs));
    }

    /// <summary>
    /// A month dropdown showing each option's label, derived from the position by
    /// <see cref="PioneerPeriodFormatting.MonthYearLabel"/>.
    /// </summary>
    private static ComboBox MakeMonthCombo()
    {
        return new ComboBox
        {
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch,
            ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<MonthOption>(
                (o, _) => new TextBlock { Text = o?.Label }),
        };
    }

    private static TextBlock Hint(string text)
        => new() { Classes = { "dialog-field-hint" }, TextWrapping = Media.TextWrapping.Wrap, Text = text };

    /// <summary>Month+year option for one position.</summary>
    private static MonthOption Option(ServiceMonthPosition position) => new(position, MonthLabel(position));

    /// <summary>Month and year label for a position.</summary>
    private static string MonthLabel(ServiceMonthPosition position)
        => PioneerPeriodFormatting.MonthYearLabel(position.Ordinal, position.ServiceYear);

    /// <summary>
    /// The <paramref name="count"/> month options ending at <paramref name="newest"/>, newest first.
    /// </summary>
    private static List<MonthOption> MonthsEndingAt(ServiceMonthPosition newest, int count)
    {
        var options = new List<MonthOption>(count);
        var position = newest;
        // Walks back one month at a time from newest. A count of zero gives an empty list.
        while (options.Count < count) { options.Add(Option(position)); position = position.Previous; }
        return options;
    }

    /// <summary>
    /// The month options from <paramref name="oldest"/> through <paramref name="newest"/>,
    /// newest first — every month a return can be the first of.
    /// </summary>
    private static List<MonthOption> MonthsBetween(ServiceMonthPosition oldest, ServiceMonthPosition newest)
    {
        var options = new List<MonthOption>();
        // Newest first. If oldest is after newest, the loop adds nothing and the list is empty.
        for (var p = newest; p >= oldest; p = p.Previous) options.Add(Option(p));
        return options;
    }

    /// <summary>The date box's value under a strict ISO rule.</summary>
    private static DateOnly? ParseDate(DialogFormParts.DateFieldParts field, bool required, out bool valid)
    {
        var text = DialogFormParts.TrimToNull(field.Input.Text);
        // An empty box is valid only when the field is optional, and then the result is null. Text
        // that is present must pass the strict ISO check; otherwise the error and the invalid
        // style show.
        valid = text is null ? !required : DialogFormParts.IsValidIsoDate(text);
        var invalid = text is not null && !valid;
        field.Error.IsVisible = invalid;
        field.Input.Classes.Set("cd-input-invalid", invalid);

        return valid && text is not null
            ? DateOnly.ParseExact(text, IsoFormat, CultureInfo.InvariantCulture)
            : null;
    }

    /// <summary>
    /// The Transfer Out dialog. The editor's mode is FIXED at open: an edit keeps its date and
    /// month as committed, only the details can change.
    /// </summary>
    private static WindowDialogService.DialogParts BuildTransferDialog(
        TransferDialogContext context,
        TaskCompletionSource<TransferDialogResult?> tcs)
    {
        var initial = context.Initial;
        var isEdit = initial is not null;

        var dateField = DialogFormParts.MakeDateField();
        var monthCombo = MakeMonthCombo();
        var destinationInput = DialogFormParts.MakeInput(Strings.TransferDestinationPlaceholder);
        var secretaryInput = DialogFormParts.MakeInput(Strings.TransferSecretaryPlaceholder);
        var notesInput = DialogFormParts.MakeInput("", multiline: true);
        var sentField = DialogFormParts.MakeDateField();

        var linksList = new StackPanel { Classes = { "tr-clear-list" } };
        Border linksBanner = new() { Classes = { "banner-info" }, IsVisible = false, Child = linksList };
        var laterText = Hint("");
        var laterBanner = new Border { Classes = { "banner-warn" }, IsVisible = false, Child = laterText };
        var refusalText = Hint("");
        Border refusalBanner = new()
        {
            Classes = { "banner-danger" },
            IsVisible = false,
            Child = new StackPanel
            {
                Spacing = 2,
                Children =
                {
                    new TextBlock
                    {
                        Classes = { "dialog-field-label", "collision-title" },
                        Text = Strings.TransferRefusalTitle,
                    },
                    refusalText,
                },
            },
        };

        var confirm = WindowDialogService.PrimaryButton(isEdit ? Strings.Save : Strings.TransferConfirm);
        var cancel = WindowDialogService.SecondaryButton(Strings.Cancel);

        // Starts true for a new transfer. The first user pick turns it off for good, and from then
        // on Refresh keeps the picked month when the date changes.
        var monthFollowsDate = !isEdit; // new: the month tracks the date; edit: the decision sticks
        MonthPicker months = new(monthCombo);

        if (initial is not null)
        {
            dateField.Input.Text = initial.TransferDate.ToString(IsoFormat, CultureInfo.InvariantCulture);
            months.Show([Option(initial.LastServiceMonth)], initial.LastServiceMonth);
            // Frozen: the date is the only thing the month can be read from, and reclassifying
            // committed rows the UI cannot display would be a worse surprise than the lock.
            dateField.Container.IsEnabled = false;
            monthCombo.IsEnabled = false;
            destinationInput.Text = initial.Details.DestinationCongregation;
            secretaryInput.Text = initial.Details.SecretaryContact;
            notesInput.Text = initial.Details.Notes;
            sentField.Input.Text = initial.Details.DocumentsSentDate?.ToString(IsoFormat, CultureInfo.InvariantCulture) ?? "";
        }
        else
        {
            dateField.Input.Text = context.Today.ToString(IsoFormat, CultureInfo.InvariantCulture);
        }

        // Confirm gate and preview.
        void Refresh()
        {
            var date = ParseDate(dateField, required: true, out var dateValid);
            ParseDate(sentField, required: false, out var sentValid);

            // The month tracks the date until its own dropdown is used — a picked month that
            // lies past the date's month falls back as well.
            if (!isEdit && date is { } parsed)
            {
                var endOfMonth = ServiceMonthPosition.Of(parsed);
                var selected = months.Selected;
                // The default is the month before the date's month, not the date's own month. For
                // example, a date in March offers March back through 24 months, newest first, with
                // February selected. A user pick is kept only while it lies inside the list's
                // newest month. A pick older than the 24 months finds no option and clears the
                // selection.
                months.Show(
                    MonthsEndingAt(endOfMonth, MonthsBack),
                    monthFollowsDate || selected is not { } s || s > endOfMonth ? endOfMonth.Previous : s);
            }

            var position = months.Selected;
            var refused = false;
            // The preview is asked for only when creating a transfer, and only once both the date
            // and the month are known. An edit never shows banners and cannot be refused here.
            if (!isEdit)
            {
                var preview = date is { } d && position is { } p ? context.Preview(d, p) : null;
                ShowPreview(preview, linksList, linksBanner, laterText, laterBanner, refusalText, refusalBanner);
                // A refusal blocks confirm even when every field is valid.
                refused = preview?.Refusal is not null;
            }

            confirm.IsEnabled = dateValid && sentValid && position is not null && !refused;
        }

        DialogFormParts.Subscribe(dateField.Input, _ => Refresh());
        DialogFormParts.Subscribe(sentField.Input, _ => Refresh());
        months.PickedByUser += () =>
        {
            monthFollowsDate = false;
            Refresh();
        };

        confirm.Click += (_, _) =>
        {
            // Guards against a click that lands after the gate turned off. With the gate on, both
            // parses succeeded and a month is selected, so the null-forgiving reads below hold.
            if (!confirm.IsEnabled) return; // click guard

            var date = ParseDate(dateField, true, out _)!.Value;
            var position = months.Selected!.Value;
            // The free-text details are trimmed, and a null Text becomes "". An empty
            // documents-sent box yields a null date.
            tcs.TrySetResult(new TransferDialogResult(date, position, new TransferDetails(
                destinationInput.Text?.Trim() ?? "",
                secretaryInput.Text?.Trim() ?? "",
                notesInput.Text?.Trim() ?? "",
                ParseDate(sentField, false, out _))));
        };

        cancel.Click += (_, _) => tcs.TrySetResult(null);

        StackPanel body = new() { Spacing = 8 };
        body.Children.Add(Hint(isEdit
            ? Strings.TransferLockedHint
            : string.Format(Strings.TransferDialogIntroFormat, context.DisplayName)));
        body.Children.Add(refusalBanner);
        body.Children.Add(DialogFormParts.TwoColumn(
            DialogFormParts.Field(Strings.TransferDateLabel, dateField.Container),
            DialogFormParts.Field(Strings.TransferLastMonthLabel, monthCombo)));
        if (!isEdit)
        {
            body.Children.Add(Hint(Strings.TransferLastMonthHint));
        }
        body.Children.Add(DialogFormParts.TwoColumn(
            DialogFormParts.Field(Strings.TransferDestinationLabel, destinationInput),
            DialogFormParts.Field(Strings.TransferSecretaryLabel, secretaryInput)));
        body.Children.Add(DialogFormParts.Field(Strings.TransferNotesLabel, notesInput));
        body.Children.Add(DialogFormParts.TwoColumn(
            DialogFormParts.Field(Strings.TransferDocumentsSentLabel, sentField.Container),
            Hint(Strings.TransferDocumentsSentHint)));
        body.Children.Add(linksBanner);
        body.Children.Add(laterBanner);

        Control surface = WindowDialogService.BuildSurface(
            isEdit ? Strings.TransferDialogEditTitle : Strings.TransferDialogTitle,
            body,
            WindowDialogService.TwoButtonFooter(confirm, cancel));

        // Runs once before the dialog shows, so the month list, the preview and the button state
        // match the prefilled date.
        Refresh(); // paint the initial month list and button state

        return new WindowDialogService.DialogParts(surface, destinationInput, null);
    }

    /// <summary>
    /// The Return to Directory dialog. The date defaults to today; the month options cover
    /// the range from the month after the transfer through the month the day falls on.
    /// </summary>
    private static WindowDialogService.DialogParts BuildReturnDialog(
        TransferReturnDialogContext context,
        TaskCompletionSource<TransferReturnDialogResult?> tcs)
    {
        var dateField = DialogFormParts.MakeDateField();
        var monthCombo = MakeMonthCombo();
        var active = new RadioButton { Content = Strings.ReturnAsActive, GroupName = "tr-return-as", IsChecked = true };
        var inactive = new RadioButton { Content = Strings.ReturnAsInactive, GroupName = "tr-return-as" };
        var groupCombo = new ComboBox
        {
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch,
            ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<GroupOption>(
                (o, _) => new TextBlock { Text = o?.Label }),
        };
        var groupField = DialogFormParts.Field(Strings.ReturnGroupLabel, groupCombo);
        var tooEarly = new TextBlock
        {
            Classes = { "dialog-field-hint", "danger", "no-italic" },
            Text = Strings.ReturnDateTooEarly,
            IsVisible = false,
        };

        var confirm = WindowDialogService.PrimaryButton(Strings.ReturnConfirm);
        var cancel = WindowDialogService.SecondaryButton(Strings.Cancel);

        // The restored month follows the date until its own dropdown is used.
        var monthFollowsDate = true;
        MonthPicker months = new(monthCombo);
        int? groupsOfYear = null;
        var settingGroups = false;

        dateField.Input.Text = context.Today.ToString(IsoFormat, CultureInfo.InvariantCulture);

        void Refresh()
        {
            var date = ParseDate(dateField, required: true, out var dateValid);
            // A missing date is not flagged as too early, because the ISO error already covers it.
            // A return on the transfer day itself is allowed.
            var valid = date is null || date.Value >= context.TransferDate;
            tooEarly.IsVisible = dateValid && !valid;

            if (valid && date is { } d)
            {
                var endOfMonth = ServiceMonthPosition.Of(d);
                // The newest month is clamped to the month after the last service month, so
                // MonthsBetween always has at least one option. For example, if the last service
                // month is May and the date falls in April, the list is just June.
                if (endOfMonth < context.LastServiceMonth.Next)
                {
                    endOfMonth = context.LastServiceMonth.Next;
                }

                var selected = months.Selected;
                // Unlike Transfer Out, the default here is the date's own month, the newest
                // option.
                months.Show(
                    MonthsBetween(context.LastServiceMonth.Next, endOfMonth),
                    monthFollowsDate || selected is not { } s || s > endOfMonth ? endOfMonth : s);
            }

            var position = months.Selected;
            var isActive = active.IsChecked == true;
            groupField.IsVisible = isActive;
            // Groups are rebuilt only when the service year changes. Picking another month in the
            // same year keeps the chosen group.
            if (position is { } p && p.ServiceYear != groupsOfYear)
            {
                // A no-group option plus the groups of the service year.
                groupsOfYear = p.ServiceYear;
                List<GroupOption> groupOptions =
                [
                    new(null, Strings.NoGroupOption),
                    .. context.GroupNumbers(p.ServiceYear)
                        .Select(n => new GroupOption(n, ServiceGroupNaming.Label(n))),
                ];
                settingGroups = true; // the reset must not re-enter Refresh
                groupCombo.ItemsSource = groupOptions;
                // Clearing the selection forces an active return to choose an option again,
                // including the explicit no-group option, before confirm turns on.
                groupCombo.SelectedIndex = -1;
                settingGroups = false;
            }

            // Only an active return needs a group. An inactive return confirms with none, and the
            // group field is hidden.
            confirm.IsEnabled = dateValid && valid && position is not null
                && (!isActive || groupCombo.SelectedItem is GroupOption);
        }

        DialogFormParts.Subscribe(dateField.Input, _ => Refresh());
        months.PickedByUser += () =>
        {
            monthFollowsDate = false;
            Refresh();
        };
        groupCombo.SelectionChanged += (_, _) => { if (!settingGroups) Refresh(); };
        active.IsCheckedChanged += (_, _) => Refresh();

        confirm.Click += (_, _) =>
        {
            if (!confirm.IsEnabled) return;

            var date = ParseDate(dateField, true, out _)!.Value;
            var position = months.Selected!.Value;
            var isInactive = inactive.IsChecked == true;
            // An inactive return always records a null group. An active return with the no-group
            // option also yields null.
            tcs.TrySetResult(new TransferReturnDialogResult(
                date,
                position,
                isInactive,
                isInactive ? null : (groupCombo.SelectedItem as GroupOption)?.Number));
        };

        cancel.Click += (_, _) => tcs.TrySetResult(null);

        StackPanel body = new() { Spacing = 8 };
        body.Children.Add(Hint(string.Format(Strings.ReturnDialogIntroFormat, context.DisplayName)));
        body.Children.Add(DialogFormParts.TwoColumn(
            DialogFormParts.Field(Strings.ReturnDateLabel, dateField.Container),
            DialogFormParts.Field(Strings.ReturnFirstMonthLabel, monthCombo)));
        body.Children.Add(tooEarly);
        body.Children.Add(DialogFormParts.Field(Strings.ReturnAsLabel, new StackPanel
        {
            Classes = { "tr-radio-row" },
            Children = { active, inactive },
        }));
        body.Children.Add(groupField);
        body.Children.Add(new Border
        {
            Classes = { "banner-info" },
            Child = Hint(Strings.ReturnInfo),
        });

        Control surface = WindowDialogService.BuildSurface(
            Strings.ReturnDialogTitle,
            body,
            WindowDialogService.TwoButtonFooter(confirm, cancel));

        Refresh();

        // The date box takes the initial focus here, while Transfer Out focuses the destination
        // box.
        return new WindowDialogService.DialogParts(surface, dateField.Input, null);
    }

}
