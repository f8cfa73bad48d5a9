/*
 * Shows a modal overlay form for adding a publisher and resolves to a submitted form, a request to
 * open an existing record, or null on cancel. All controls are built inside the builder lambda
 * passed to WindowDialogService.ShowOverlayAsync, and one mutable FormState plus the
 * currentExistingKey local are shared by every event handler. Each change to the name, date or
 * assignment inputs runs Refresh, which copies text into the form state, checks for an
 * identity-hash collision against the context, validates the dates and decides whether Save is
 * enabled. Save, Open existing and Cancel each complete the shared task source with a different
 * result.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Desktop.Dialogs;

// Add publisher dialog.
internal static class AddPublisherDialog
{
    /// <summary>
    /// Returns the task from ShowOverlayAsync, so it completes with whichever of the three button
    /// handlers calls TrySetResult first; later calls are ignored by TrySetResult.
    /// </summary>
    public static Task<AddPublisherDialogResult?> ShowAsync(
        Window owner, AddPublisherDialogContext context)
    {
        return WindowDialogService.ShowOverlayAsync<AddPublisherDialogResult?>(owner, null, tcs =>
        {
            // ----- form state -----
            var form = new FormState
            {
                Gender = Gender.Male,
                Hope = HopeDesignation.OtherSheep,
                AssignMode = AssignmentMode.Group,
            };

            // ----- inputs -----
            var nameInput = DialogFormParts.MakeInput(Strings.NamePlaceholderExample);
            // Each date field bundles an Input text box, an Error element and a Container, so
            // validation can toggle the error and layout can place the container.
            var (dobField, baptismField) = (DialogFormParts.MakeDateField(), DialogFormParts.MakeDateField());
            var dobInput = dobField.Input;
            var baptismInput = baptismField.Input;
            var addressInput = DialogFormParts.MakeInput(Strings.AddressPlaceholderShort, multiline: true);
            var phoneInput = DialogFormParts.MakeInput(Strings.PhonePlaceholder);
            phoneInput.Classes.Add("phone-input");

            // Collision banner widgets.
            var collisionTitle = new TextBlock { Classes = { "dialog-field-label", "collision-title" } };
            // The banner text is filled in by Refresh only when a collision is found; the banner
            // stays hidden until then.
            var collisionSubtitle = new TextBlock { Classes = { "dialog-field-hint" } };
            var openExistingBtn = new Button { Content = Strings.OpenExistingAction, HorizontalAlignment = HorizontalAlignment.Right };
            var collisionText = new StackPanel
            {
                Spacing = 2,
                Children = { collisionTitle, collisionSubtitle },
            };
            Grid.SetColumn(collisionText, 0);
            Grid.SetColumn(openExistingBtn, 1);
            // The grid places the text in the star column and the button in the Auto column, so
            // the button keeps its width at the right edge.
            var collisionBanner = new Border
            {
                Classes = { "banner-info" },
                Child = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                    Children =
                    {
                        collisionText,
                        openExistingBtn,
                    },
                },
                IsVisible = false,
            };

            // Service-group selector.
            var groupSelect = new ComboBox
            {
                PlaceholderText = Strings.SelectGroupPlaceholder,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ItemsSource = new[] { Strings.NoGroupOption }.Concat(context.AvailableGroups).ToList(),
            };

            // Footer buttons.
            var confirm = WindowDialogService.PrimaryButton(Strings.Save);
            // Save starts disabled; the Refresh call made just before the dialog is returned
            // recomputes it from the initial form state.
            confirm.IsEnabled = false;
            var cancel = WindowDialogService.SecondaryButton(Strings.Cancel);

            // Key of the existing publisher whose identity hash matches the current input, or
            // null; it is set by Refresh, read by the Open existing button and blocks Save while
            // non-null.
            string? currentExistingKey = null;

            // ----- Refresh -----
            void Refresh()
            {
                // Whitespace-only names become an empty string, which later skips hashing and
                // fails the name check.
                var nameTrim = nameInput.Text?.Trim() ?? "";
                form.PersonName = nameTrim;
                form.DateOfBirth = DialogFormParts.TrimToNull(dobInput.Text);
                form.DateOfBaptism = DialogFormParts.TrimToNull(baptismInput.Text);

                // Identity-hash computation: stable function of normalised name + dates.
                var normName = string.IsNullOrWhiteSpace(nameTrim)
                    ? string.Empty
                    : PublisherIdentity.NormalisePersonNameForStorage(nameTrim);
                // With no usable name there is no hash, so an empty name can never match an
                // existing record; otherwise the hash combines the normalised name with both date
                // strings as typed and trimmed.
                var hash = string.IsNullOrEmpty(normName)
                    ? null
                    : PublisherIdentity.ComputeHash(normName, form.DateOfBirth, form.DateOfBaptism);

                // A match changes only the banner and currentExistingKey; the entered values are
                // kept so the user can adjust a date and clear the collision.
                if (hash is not null && context.ExistingIdentityHashes.TryGetValue(hash, out var existing))
                {
                    currentExistingKey = existing.Key;
                    // Deleted and live records get different titles, but both disable Save and
                    // both offer Open existing.
                    collisionTitle.Text = existing.IsDeleted
                        ? Strings.PublisherExistsDeletedMessage
                        : Strings.PublisherExistsMessage;
                    collisionSubtitle.Text = existing.DisplayName;
                    collisionBanner.IsVisible = true;
                }
                else
                {
                    currentExistingKey = null;
                    collisionBanner.IsVisible = false;
                }

                // Validation: ISO dates.
                var dobOk = DialogFormParts.IsValidIsoDate(form.DateOfBirth);
                // An empty baptism date is accepted, while the birth date always goes through
                // IsValidIsoDate, so the label marks it as required.
                var baptismOk = form.DateOfBaptism is null || DialogFormParts.IsValidIsoDate(form.DateOfBaptism);
                // The error marker appears only for text that is present and invalid, so an empty
                // field is not shown red even when it keeps Save disabled.
                dobField.Error.IsVisible = form.DateOfBirth is not null && !dobOk;
                baptismField.Error.IsVisible = form.DateOfBaptism is not null && !baptismOk;

                // Set adds or removes the invalid style class to match the error state, so the
                // class never goes stale after a correction.
                dobInput.Classes.Set("cd-input-invalid", dobField.Error.IsVisible);
                baptismInput.Classes.Set("cd-input-invalid", baptismField.Error.IsVisible);

                var validName = !string.IsNullOrWhiteSpace(nameTrim);
                // Group mode needs a non-null Group, which is only set once the combo box has a
                // selected string; choosing the no-group entry stores an empty string and counts
                // as a valid assignment.
                var hasAssignment = form.AssignMode == AssignmentMode.Inactive || form.Group is not null;
                // All five conditions must hold; for example a valid name and dates with an
                // unchosen group, or with a matching existing record, still leave Save disabled.
                confirm.IsEnabled = validName && dobOk && baptismOk && hasAssignment && currentExistingKey is null;
            }

            // ----- radio group factory -----
            static WrapPanel MakeRadios<T>(string groupName, IReadOnlyList<(string Label, T Value)> options, T initial, Action<T> onSelected)
            {
                // Builds one radio button per option under a shared group name, checking the one
                // equal to the initial value by the type's default equality.
                var wp = new WrapPanel { Orientation = Orientation.Horizontal };
                foreach (var (label, optionValue) in options)
                {
                    var rb = new RadioButton
                    {
                        Content = label,
                        GroupName = groupName,
                        IsChecked = EqualityComparer<T>.Default.Equals(optionValue, initial),
                        Margin = new Thickness(0, 0, 12, 4),
                    };
                    var captured = optionValue;
                    // The handler reacts only when its button becomes checked, so unchecking the
                    // previous choice does not overwrite the value just selected.
                    rb.IsCheckedChanged += (_, _) =>
                    {
                        if (rb.IsChecked == true) onSelected(captured);
                    };
                    wp.Children.Add(rb);
                }
                return wp;
            }

            // These radio groups write straight into the form state without calling Refresh,
            // because gender, office, pioneer and hope play no part in validation or the collision
            // check.
            var genderRadio = MakeRadios(
                "apd-gender",
                [ (Strings.GenderMale, Gender.Male), (Strings.GenderFemale, Gender.Female) ],
                form.Gender, v => form.Gender = v);

            // Office and pioneer are separate single-choice groups so one of each can be picked;
            // the submit handler combines them into one Appointments value.
            var officeRadio = MakeRadios(
                "apd-office",
                [
                    (Strings.AppointmentNone, AppointmentType.None),
                    (Strings.AppointmentElder, AppointmentType.Elder),
                    (Strings.AppointmentMinisterialServant, AppointmentType.MinisterialServant),
                ],
                AppointmentType.None, v => form.Office = v);

            var pioneerRadio = MakeRadios(
                "apd-pioneer",
                [
                    (Strings.AppointmentNone, AppointmentType.None),
                    (Strings.AppointmentRegularPioneer, AppointmentType.RegularPioneer),
                    (Strings.AppointmentSpecialPioneer, AppointmentType.SpecialPioneer),
                    (Strings.AppointmentFieldMissionary, AppointmentType.FieldMissionary),
                ],
                AppointmentType.None, v => form.Pioneer = v);

            var hopeRadio = MakeRadios(
                "apd-hope",
                [
                    (Strings.HopeOtherSheep, HopeDesignation.OtherSheep),
                    (Strings.HopeAnointed, HopeDesignation.Anointed),
                ],
                form.Hope, v => form.Hope = v);

            // Service-group section controls.
            var groupRadio = new RadioButton
            {
                Content = Strings.ServiceGroupFieldLabel,
                GroupName = "apd-assign",
                IsChecked = form.AssignMode == AssignmentMode.Group,
            };
            // Group and inactive share a group name, so checking one unchecks the other and only
            // the newly checked handler below runs.
            var inactiveRadio = new RadioButton
            {
                Content = Strings.InactiveAssignmentOption,
                GroupName = "apd-assign",
                IsChecked = form.AssignMode == AssignmentMode.Inactive,
            };
            // Switching to group mode shows the selector again and reruns validation, since
            // hasAssignment then depends on the chosen group.
            groupRadio.IsCheckedChanged += (_, _) =>
            {
                if (groupRadio.IsChecked == true)
                {
                    form.AssignMode = AssignmentMode.Group;
                    groupSelect.IsVisible = true;
                    Refresh();
                }
            };
            inactiveRadio.IsCheckedChanged += (_, _) =>
            {
                if (inactiveRadio.IsChecked == true)
                {
                    form.AssignMode = AssignmentMode.Inactive;
                    // Hiding the selector keeps the previously chosen group in the form state, but
                    // it is ignored on submit while inactive mode is chosen.
                    groupSelect.IsVisible = false;
                    Refresh();
                }
            };
            groupSelect.SelectionChanged += (_, _) =>
            {
                // Index 0 is the no-group entry; any other index stores the selected name, and a
                // cleared selection stores null, which fails hasAssignment.
                form.Group = groupSelect.SelectedIndex == 0 ? "" : groupSelect.SelectedItem as string;
                Refresh();
            };

            // Text inputs.
            DialogFormParts.Subscribe(nameInput, _ => Refresh());
            // Both date inputs feed the identity hash as well as validation, so editing either one
            // can show or hide the collision banner.
            DialogFormParts.Subscribe(dobInput, _ => Refresh());
            DialogFormParts.Subscribe(baptismInput, _ => Refresh());

            // Actions.
            openExistingBtn.Click += (_, _) =>
            {
                // The key is re-checked at click time because the banner can become hidden after a
                // later Refresh.
                if (currentExistingKey is not null)
                {
                    tcs.TrySetResult(new AddPublisherDialogResult.OpenExisting(currentExistingKey));
                }
            };

            confirm.Click += (_, _) =>
            {
                // Guards against a click arriving while the button is disabled, so the form data
                // is built only from a state that passed Refresh.
                if (!confirm.IsEnabled) return;
                // Inactive publishers get a fixed literal group path instead of a group name; in
                // group mode a null group becomes an empty string.
                var assignment = form.AssignMode == AssignmentMode.Inactive
                    ? "Nieczynni"
                    : form.Group ?? "";
                // Address and phone are read only here, trimmed to null when blank, because they
                // are optional and take no part in validation.
                var data = new AddPublisherFormData(
                    PersonName: form.PersonName ?? "",
                    DateOfBirth: form.DateOfBirth,
                    DateOfBaptism: form.DateOfBaptism,
                    Gender: form.Gender,
                    Hope: form.Hope,
                    Appointments: form.Office | form.Pioneer,
                    GroupPath: assignment,
                    Address: DialogFormParts.TrimToNull(addressInput.Text),
                    Phone: DialogFormParts.TrimToNull(phoneInput.Text));
                tcs.TrySetResult(new AddPublisherDialogResult.Submitted(data));
            };
            // Cancel completes the dialog with null, which callers receive as the nullable result.
            cancel.Click += (_, _) => tcs.TrySetResult(null);

            // ===== layout =====
            var personalSection = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    DialogFormParts.Section(Strings.PersonalDataSectionLabel),
                    DialogFormParts.Field(Strings.RequiredFullNameFieldLabel, nameInput),
                    DialogFormParts.TwoColumn(
                        DialogFormParts.Field(Strings.RequiredBirthDateFieldLabel, dobField.Container),
                        DialogFormParts.Field(Strings.FieldBaptismDate, baptismField.Container)
                    ),
                    DialogFormParts.Field(Strings.GenderLabel, genderRadio),
                    // Optional contact fields, captured at add time so the user does not have to
                    // come back to the full editor just to put an address or phone number in.
                    DialogFormParts.Section(Strings.ContactDataOptionalSectionLabel),
                    new TextBlock
                    {
                        Classes = { "dialog-field-hint" },
                        Text = Strings.ContactDataFullEditHint,
                    },
                    DialogFormParts.Field(Strings.AddressLabel, addressInput),
                    DialogFormParts.Field(Strings.PhoneLabel, phoneInput),
                },
            };

            // The section heading inserts the context's active year into a format string, so the
            // privileges and hope chosen here apply to that year.
            var serviceSection = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    DialogFormParts.Section(string.Format(Strings.ServiceYearDataSectionFormat, context.ActiveYear)),
                    DialogFormParts.Field(Strings.Privileges, officeRadio),
                    DialogFormParts.Field("", pioneerRadio),
                    DialogFormParts.Field(Strings.Hope, hopeRadio),
                    DialogFormParts.Section(Strings.AssignmentSectionLabel),
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 12,
                        Children = { groupRadio, inactiveRadio },
                    },
                    groupSelect,
                },
            };

            // The divider sits in the Auto middle column, so the two star columns share the
            // remaining width equally.
            var divider = new Border { Classes = { "apd-divider" } };

            Grid.SetColumn(personalSection, 0);
            Grid.SetColumn(divider, 1);
            Grid.SetColumn(serviceSection, 2);
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto,*"),
                Children =
                {
                    personalSection,
                    divider,
                    serviceSection,
                },
            };

            // The collision banner is placed above the two-column grid so it is visible regardless
            // of which column the user is editing.
            var content = new StackPanel
            {
                Spacing = 16,
                Children = { collisionBanner, grid },
            };

            var footerBar = new StackPanel { Classes = { "dialog-footer-wide" } };
            footerBar.Children.Add(confirm);
            footerBar.Children.Add(cancel);

            var shell = WindowDialogService.BuildSurface(
                CongregationDirectoryManager.Core.Localization.Strings.AddPublisher,
                content,
                footerBar);
            shell.Classes.Add("wide-form");

            // This first Refresh sets the Save state and banner visibility before the dialog is
            // shown, since no input event has fired yet.
            Refresh();
            // The shell and the name input are handed back to the dialog service together as the
            // dialog's parts.
            return new WindowDialogService.DialogParts(shell, nameInput, null);
        });
    }

    // ===== form state =====

    private sealed class FormState
    {
        /// <summary>
        /// Mutable state captured by every handler; the text properties hold trimmed values, with
        /// dates null when blank.
        /// </summary>
        public string? PersonName { get; set; }
        public string? DateOfBirth { get; set; }
        public string? DateOfBaptism { get; set; }
        public Gender Gender { get; set; }
        public HopeDesignation Hope { get; set; }
        public AppointmentType Office { get; set; }
        public AppointmentType Pioneer { get; set; }
        public AssignmentMode AssignMode { get; set; }
        public string? Group { get; set; }
    }

    /// <summary>
    /// Decides whether the submitted group path comes from the group selector or from the fixed
    /// inactive value.
    /// </summary>
    private enum AssignmentMode { Group, Inactive }
}
