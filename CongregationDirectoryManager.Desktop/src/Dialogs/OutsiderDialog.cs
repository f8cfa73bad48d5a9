/*
 * Builds an add-or-edit form for one outsider record and shows it as an overlay owned by a window.
 * It completes with an OutsiderDialogResult on confirm or null on cancel. The inputs are created
 * first and filled from context.Initial when one is given. Each change to the name or date text
 * reruns Refresh, which checks the date, shows a duplicate-name banner and enables or disables the
 * confirm button. Confirm reads the current inputs and completes the overlay's task, and the elder
 * picker is shown and read only when adding.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using static CongregationDirectoryManager.Desktop.Dialogs.DialogFormParts;

namespace CongregationDirectoryManager.Desktop.Dialogs;

internal static class OutsiderDialog
{
    public static Task<OutsiderDialogResult?> ShowAsync(Window owner, OutsiderDialogContext context)
        => WindowDialogService.ShowOverlayAsync<OutsiderDialogResult?>(
            owner,
            null,
            tcs =>
            {
                // Edit mode changes the button and title text, leaves out the elder section and
                // never returns an elder id.
                var isEdit = context.Mode == OutsiderDialogMode.Edit;

                var nameInput = MakeInput(Strings.OutsidersDialogFullNamePlaceholder);
                var dateField = MakeDateField();
                var notesInput = MakeInput(Strings.OutsidersDialogNotesPlaceholder);
                var contactInput = MakeInput(Strings.OutsidersDialogContactInfoPlaceholder, mono: true);

                // Index 0 is a placeholder with publisher id 0, which Confirm treats as no elder;
                // the real elders follow in the order the context supplies them.
                var elderItems = new List<Core.Features.Outsiders.Domain.ElderOption> { new(0, Strings.OutsidersUnassignedElder) };
                elderItems.AddRange(context.Elders);
                var elderCombo = new ComboBox
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    ItemsSource = elderItems,
                    SelectedIndex = 0,
                    ItemTemplate = new FuncDataTemplate<Core.Features.Outsiders.Domain.ElderOption>(
                        (o, _) => new TextBlock { Text = o.DisplayName }),
                };

                var duplicateTitle = new TextBlock { Classes = { "dialog-field-label", "collision-title" }, Text = Strings.OutsidersDialogDuplicateTitle };
                var duplicateSub = new TextBlock { Classes = { "dialog-field-hint" }, TextWrapping = TextWrapping.Wrap };
                var duplicateBanner = new Border
                {
                    Classes = { "banner-info" },
                    IsVisible = false,
                    Child = new StackPanel { Spacing = 2, Children = { duplicateTitle, duplicateSub } },
                };

                var confirm = WindowDialogService.PrimaryButton(isEdit ? Strings.Save : Strings.OutsidersAddPerson);
                confirm.IsEnabled = false;
                var cancel = WindowDialogService.SecondaryButton(Strings.Cancel);

                void Refresh()
                {
                    // Example: a name of only spaces trims to empty, so its length of 0 keeps
                    // confirm disabled even when the date is valid.
                    var name = nameInput.Text?.Trim() ?? "";
                    var removal = TrimToNull(dateField.Input.Text);
                    // An empty date field is allowed and means no removal date; any other text
                    // must pass IsValidIsoDate, or the error and the invalid style are shown.
                    var dateValid = removal == null || IsValidIsoDate(removal);
                    dateField.Error.IsVisible = !dateValid;
                    dateField.Input.Classes.Set("cd-input-invalid", !dateValid);

                    // The duplicate banner only informs; it does not disable confirm, so a
                    // matching name can still be saved.
                    var dup = OutsiderNameMatcher.FindDuplicate(name, context.ExistingNames);
                    duplicateBanner.IsVisible = dup is not null;
                    duplicateSub.Text = dup is null ? "" : string.Format(Strings.OutsidersDialogDuplicateSubFormat, dup);

                    confirm.IsEnabled = name.Length > 0 && dateValid;
                }

                if (context.Initial is { } initial)
                {
                    nameInput.Text = initial.FullName;
                    // Formats with the invariant culture in the same yyyy-MM-dd pattern that
                    // Confirm parses, so an unchanged date round-trips.
                    dateField.Input.Text = initial.RemovalDate?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) ?? "";
                    notesInput.Text = initial.Notes ?? "";
                    contactInput.Text = initial.ContactInfo ?? "";
                }

                Subscribe(nameInput, _ => Refresh());
                Subscribe(dateField.Input, _ => Refresh());

                void Confirm()
                {
                    // Rechecks the state that Refresh computed, so a call made while the name is
                    // empty or the date is rejected returns no result.
                    if (!confirm.IsEnabled)
                    {
                        return;
                    }
                    // ParseExact depends on the enabled check above, because date text that gets
                    // here has already passed IsValidIsoDate in Refresh.
                    DateOnly? removalDate = TrimToNull(dateField.Input.Text) is { } r
                        ? DateOnly.ParseExact(r, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None)
                        : null;
                    int? elderPubId = null;
                    // Returns an elder only in add mode and only when a real elder with an id
                    // above 0 is picked; the placeholder and edit mode leave it null.
                    if (!isEdit && elderCombo.SelectedItem is Core.Features.Outsiders.Domain.ElderOption o && o.PublisherId > 0)
                    {
                        elderPubId = o.PublisherId;
                    }
                    // Because this uses TrySetResult, whichever of confirm or cancel comes first
                    // completes the dialog, and later clicks change nothing.
                    tcs.TrySetResult(new OutsiderDialogResult(
                        nameInput.Text!.Trim(),
                        removalDate,
                        TrimToNull(notesInput.Text),
                        TrimToNull(contactInput.Text),
                        elderPubId));
                }

                confirm.Click += (_, _) => Confirm();
                cancel.Click += (_, _) => tcs.TrySetResult(null);

                var body = new StackPanel
                {
                    Spacing = 8,
                    Children =
                    {
                        duplicateBanner,
                        Section(Strings.OutsidersDialogPersonSection),
                        Field(Strings.OutsidersDialogFullName, nameInput),
                        TwoColumn(
                            Field(Strings.OutsidersDialogRemovalDate, dateField.Container),
                            Field(Strings.OutsidersDialogNotes, notesInput)),
                        Field(Strings.OutsidersDialogContactInfo, contactInput),
                    },
                };
                // The yearly contact section, the responsible elder picker and its hint are added
                // only when a record is being created.
                if (!isEdit)
                {
                    body.Children.Add(Section(string.Format(Strings.OutsidersDialogContactSectionFormat, context.ActiveYear)));
                    body.Children.Add(Field(Strings.OutsidersDialogResponsible, elderCombo));
                    body.Children.Add(new TextBlock
                    {
                        Classes = { "dialog-field-hint" },
                        TextWrapping = TextWrapping.Wrap,
                        Text = Strings.OutsidersDialogResponsibleHint,
                    });
                }
                body.Children.Add(new TextBlock
                {
                    Classes = { "dialog-field-hint" },
                    TextWrapping = TextWrapping.Wrap,
                    Text = Strings.OutsidersDialogLockedHint,
                });

                var footer = WindowDialogService.TwoButtonFooter(confirm, cancel);
                var surface = WindowDialogService.BuildSurface(isEdit ? Strings.OutsidersDialogEditTitle : Strings.OutsidersDialogAddTitle, body, footer);
                // Runs once after everything is built, so the first confirm state, date error and
                // duplicate banner match the prefilled values.
                Refresh();
                return new WindowDialogService.DialogParts(surface, nameInput, null);
            });
}
