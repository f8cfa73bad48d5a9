/*
 * Builds the publisher details panel entirely in code, with no markup, and wires every control to
 * its data context through string binding paths. InitializeComponent stacks a header, a
 * deleted-publisher banner, three editable cards (S21 data, contact data, emergency contacts) and
 * a danger zone inside a scroll viewer that shows only while HasSelection is true. Each editable
 * card pairs a read view bound to saved values with an edit view bound two-way to draft values. A
 * shared header switches between the two on the card's editing flag. Small static factories supply
 * the repeated pieces: labels, em-dash placeholders, two-column rows, date pickers and radio
 * choices.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Converters;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class PersonalDataPanel : UserControl
{
    /// <summary>
    /// Assigns the whole visual tree to Content, and the order of the children is the top-to-bottom
    /// order on screen. Horizontal scrolling is disabled, so content is measured against the panel
    /// width and wraps or stretches instead of scrolling sideways. Vertical scrolling appears only
    /// when the cards outgrow the height. Because the visibility binding sits on the scroll viewer
    /// itself, nothing inside is shown while the data context reports no selection.
    /// </summary>
    private void InitializeComponent()
    {
        Content = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            [!Visual.IsVisibleProperty] = new Binding("HasSelection"),
            Content = new StackPanel
            {
                Margin = new Thickness(12, 8, 12, 8),
                Children =
                {
                    CreateHeader(),
                    CreateDeletedBanner(),
                    CreateS21Section(),
                    CreateContactSection(),
                    CreateEmergencyContactSection(),
                    CreateDangerZone(),
                },
            },
        };
    }

    /// <summary>
    /// The Auto,*,Auto columns give the avatar and the documents button their natural widths and
    /// leave the name block all the space between them. A long name therefore takes the squeeze,
    /// not the button.
    /// </summary>
    private static Grid CreateHeader() => new()
    {
        ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
        Margin = new Thickness(4, 0, 4, 12),
        Children =
        {
            new Border
            {
                // The avatar text is derived from DisplayName by InitialsConverter, so it follows
                // the same property as the name title beside it.
                [Grid.ColumnProperty] = 0,
                Classes = { "avatar", "small" },
                Margin = new Thickness(0, 0, 12, 0),
                Child = new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("DisplayName") { Converter = InitialsConverter.Instance },
                },
            },
            new StackPanel
            {
                [Grid.ColumnProperty] = 1,
                VerticalAlignment = VerticalAlignment.Center,
                Spacing = 2,
                Children =
                {
                    new TextBlock
                    {
                        Classes = { "card-title" },
                        [!TextBlock.TextProperty] = new Binding("DisplayName"),
                    },
                    new TextBlock
                    {
                        Classes = { "card-subtitle" },
                        [!TextBlock.TextProperty] = new Binding("GroupLabel"),
                    },
                },
            },
            new Button
            {
                [Grid.ColumnProperty] = 2,
                VerticalAlignment = VerticalAlignment.Center,
                [!Button.CommandProperty] = new Binding("OpenDocumentsCommand"),
                [ToolTip.TipProperty] = Strings.DocumentsOpenForPublisherTooltip,
                Content = new StackPanel
                {
                    Classes = { "icon-label" },
                    Children =
                    {
                        new FluentIcon { Icon = AppIcon.Document },
                        new TextBlock { [!TextBlock.TextProperty] = new Binding("DocumentsLabel") },
                    },
                },
            },
        },
    };

    /// <summary>
    /// Opens on IsSelectedDeleted, the same flag whose negation shows the danger zone, so the
    /// banner and the danger zone never offer their actions at the same time. The title is a fixed
    /// string, while the message comes from DeletedBannerMessage.
    /// </summary>
    private static InfoBar CreateDeletedBanner() => new()
    {
        [!InfoBar.IsOpenProperty] = new Binding("IsSelectedDeleted"),
        Margin = new Thickness(0, 0, 0, 12),
        Icon = AppIcon.Delete,
        Title = Strings.PublisherDeletedBannerTitle,
        [!InfoBar.MessageProperty] = new Binding("DeletedBannerMessage"),
        Content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children =
            {
                new Button
                {
                    // Only this button has its own visibility binding. Restore and hard delete are
                    // therefore offered for every deleted publisher, while changing the removal
                    // month also depends on CanChangeRemovalMonth. The tooltip text doubles as the
                    // accessible name because the visible label is shorter.
                    [!Visual.IsVisibleProperty] = new Binding("CanChangeRemovalMonth"),
                    [!Button.CommandProperty] = new Binding("ChangeRemovalMonthCommand"),
                    [ToolTip.TipProperty] = Strings.ChangeRemovalMonthTooltip,
                    [AutomationProperties.NameProperty] = Strings.ChangeRemovalMonthTooltip,
                    Content = CreateIconLabel(AppIcon.Edit, Strings.ChangeRemovalMonth),
                },
                new Button
                {
                    Classes = { "accent" },
                    [!Button.CommandProperty] = new Binding("RestoreCommand"),
                    [AutomationProperties.NameProperty] = Strings.RestorePublisher,
                    Content = CreateIconLabel(AppIcon.Restore, Strings.RestoreButtonLabel),
                },
                new Button
                {
                    Classes = { "danger" },
                    [!Button.CommandProperty] = new Binding("HardDeleteCommand"),
                    [AutomationProperties.NameProperty] = Strings.HardDeletePublisher,
                    Content = CreateIconLabel(AppIcon.Delete, Strings.HardDeleteButtonLabel),
                },
            },
        },
    };

    /// <summary>
    /// The read view and the edit view below are siblings bound to IsS21Editing and its negation,
    /// so only one of them is visible at a time. The header built first receives the same flag and
    /// the begin, cancel and save command paths. Read values bind to saved properties such as
    /// PersonName and DateOfBirth, and edit controls bind to the matching Draft properties. The
    /// read view therefore reflects only saved values, never a draft in progress.
    /// </summary>
    private Border CreateS21Section() => new()
    {
        Classes = { "card", "section" },
        Child = new StackPanel
        {
            Children =
            {
                CreateSectionHeader(
                    Strings.S21Data,
                    "IsS21Editing",
                    "BeginS21EditCommand",
                    "CancelS21EditCommand",
                    "SaveS21Command",
                    Strings.EditS21DataTooltip),
                new StackPanel
                {
                    [!Visual.IsVisibleProperty] = new Binding("!IsS21Editing"),
                    Children =
                    {
                        CreateText("field-label", Strings.ColumnFullName),
                        CreateFieldValue("PersonName"),
                        CreateTwoColumnRow(
                            new StackPanel
                            {
                                Children = { CreateText("field-label", Strings.FieldBirthDate), CreateFieldValue("DateOfBirth") },
                            },
                            new StackPanel
                            {
                                Children = { CreateText("field-label", Strings.FieldBaptismDate), CreateFieldValue("DateOfBaptism") },
                            }),
                        CreateTwoColumnRow(
                            new StackPanel
                            {
                                Children = { CreateText("field-label", Strings.FieldAge), CreateFieldValue("AgeText") },
                            },
                            new StackPanel
                            {
                                Children =
                                {
                                    new TextBlock
                                    {
                                        // The label above the baptized-years value is bound, not
                                        // fixed, so its wording comes from the data context like
                                        // the value under it.
                                        Classes = { "field-label" },
                                        [!TextBlock.TextProperty] = new Binding("BaptizedYearsLabel"),
                                    },
                                    CreateFieldValue("BaptizedYearsText"),
                                },
                            }),
                        CreateText("field-label", Strings.Privileges),
                        new WrapPanel
                        {
                            Margin = new Thickness(0, 0, 0, 12),
                            Children =
                            {
                                new ItemsControl
                                {
                                    // Appointments is turned into chips by
                                    // AppointmentsToChipsConverter. The item template is typed for
                                    // string items, so each chip the converter yields is expected
                                    // to be a string. The placeholder beside the list shows an em
                                    // dash when HasAppointments is false, so an empty list still
                                    // shows a value.
                                    [!ItemsControl.ItemsSourceProperty] = new Binding("Appointments")
                                    {
                                        Converter = AppointmentsToChipsConverter.Instance,
                                    },
                                    ItemsPanel = new FuncTemplate<Panel?>(CreatePrivilegeChipsPanel),
                                    ItemTemplate = new FuncDataTemplate<string>((chip, _) => CreatePrivilegeChip(chip)),
                                },
                                CreateEmptyPlaceholder("HasAppointments"),
                            },
                        },
                        CreateText("field-label", Strings.Hope),
                        new TextBlock
                        {
                            Classes = { "field-value" },
                            [!TextBlock.TextProperty] = new Binding("Hope") { Converter = HopeToDisplayConverter.Instance },
                        },
                    },
                },
                new StackPanel
                {
                    [!Visual.IsVisibleProperty] = new Binding("IsS21Editing"),
                    Children =
                    {
                        new TextBlock
                        {
                            // Edit mode uses the cd- style classes in place of the read view's
                            // field-label and field-value, so the two modes can be styled apart.
                            Classes = { "cd-field-hint" },
                            Text = Strings.S21DataReadFromPdfHint,
                            Margin = new Thickness(0, 0, 0, 10),
                        },
                        CreateText("cd-field-label", Strings.ColumnFullName),
                        new TextBox
                        {
                            Classes = { "cd-input" },
                            Margin = new Thickness(0, 0, 0, 12),
                            [!TextBox.TextProperty] = new Binding("PersonNameDraft", BindingMode.TwoWay),
                        },
                        CreateTwoColumnRow(
                            new StackPanel
                            {
                                Children = { CreateText("cd-field-label", Strings.FieldBirthDate), CreateDatePicker("DateOfBirthDraft") },
                            },
                            new StackPanel
                            {
                                Children = { CreateText("cd-field-label", Strings.FieldBaptismDate), CreateDatePicker("DateOfBaptismDraft") },
                            }),
                        CreateText("cd-section-label", Strings.Privileges),
                        new WrapPanel
                        {
                            Margin = new Thickness(0, 0, 0, 4),
                            Children =
                            {
                                CreateChoice("PdOffice", Strings.AppointmentNone, "OfficeDraft", OfficeAppointment.None),
                                CreateChoice("PdOffice", Strings.AppointmentElder, "OfficeDraft", OfficeAppointment.Elder),
                                CreateChoice("PdOffice", Strings.AppointmentMinisterialServant, "OfficeDraft", OfficeAppointment.MinisterialServant),
                            },
                        },
                        new WrapPanel
                        {
                            Margin = new Thickness(0, 0, 0, 4),
                            Children =
                            {
                                CreateChoice("PdPioneer", Strings.AppointmentNone, "PioneerDraft", PioneerAppointment.None),
                                CreateChoice("PdPioneer", Strings.AppointmentRegularPioneer, "PioneerDraft", PioneerAppointment.RegularPioneer),
                                CreateChoice("PdPioneer", Strings.AppointmentSpecialPioneer, "PioneerDraft", PioneerAppointment.SpecialPioneer),
                                CreateChoice("PdPioneer", Strings.AppointmentFieldMissionary, "PioneerDraft", PioneerAppointment.FieldMissionary),
                            },
                        },
                        CreateText("cd-section-label", Strings.Hope),
                        new WrapPanel
                        {
                            Children =
                            {
                                CreateChoice("PdHope", Strings.HopeOtherSheep, "HopeDraft", HopeDesignation.OtherSheep),
                                CreateChoice("PdHope", Strings.HopeAnointed, "HopeDraft", HopeDesignation.Anointed),
                            },
                        },
                    },
                },
            },
        },
    };

    /// <summary>
    /// Uses the same read/edit pairing as the S21 card, driven by IsContactEditing. The read view
    /// shows Address, Phones and Emails. The edit view binds AddressDraft two-way and lists
    /// PhoneDrafts and EmailDrafts as EditableTextItem rows, each list followed by its own add
    /// button.
    /// </summary>
    private Border CreateContactSection() => new()
    {
        Classes = { "card", "section" },
        Child = new StackPanel
        {
            Children =
            {
                CreateSectionHeader(
                    Strings.ContactData,
                    "IsContactEditing",
                    "BeginContactEditCommand",
                    "CancelContactEditCommand",
                    "SaveContactCommand",
                    Strings.EditContactDataTooltip),
                new StackPanel
                {
                    [!Visual.IsVisibleProperty] = new Binding("!IsContactEditing"),
                    Children =
                    {
                        CreateText("field-label", Strings.FieldAddress),
                        new TextBlock
                        {
                            Classes = { "field-value" },
                            TextWrapping = TextWrapping.Wrap,
                            TextTrimming = TextTrimming.None,
                            [!TextBlock.TextProperty] = new Binding("Address") { Converter = EmptyToEmDashConverter.Instance },
                        },
                        CreateText("field-label", Strings.FieldPhoneNumbers),
                        new StackPanel
                        {
                            Margin = new Thickness(0, 0, 0, 12),
                            Children =
                            {
                                new ItemsControl
                                {
                                    // Renders one text per phone. An empty ItemsControl renders
                                    // nothing, so the HasPhones placeholder supplies the em dash
                                    // in that case.
                                    [!ItemsControl.ItemsSourceProperty] = new Binding("Phones"),
                                    ItemTemplate = new FuncDataTemplate<string>((phone, _) => CreatePhoneNumberText(phone)),
                                },
                                CreateEmptyPlaceholder("HasPhones"),
                            },
                        },
                        CreateText("field-label", Strings.FieldEmailAddresses),
                        new StackPanel
                        {
                            Children =
                            {
                                new ItemsControl
                                {
                                    // Emails mirror the phone list, with HasEmails driving their
                                    // own placeholder.
                                    [!ItemsControl.ItemsSourceProperty] = new Binding("Emails"),
                                    ItemTemplate = new FuncDataTemplate<string>((email, _) => CreateEmailAddressText(email)),
                                },
                                CreateEmptyPlaceholder("HasEmails"),
                            },
                        },
                    },
                },
                new StackPanel
                {
                    [!Visual.IsVisibleProperty] = new Binding("IsContactEditing"),
                    Children =
                    {
                        CreateText("cd-field-label", Strings.FieldAddress),
                        new TextBox
                        {
                            Classes = { "cd-input" },
                            Margin = new Thickness(0, 0, 0, 4),
                            AcceptsReturn = true,
                            TextWrapping = TextWrapping.Wrap,
                            MinHeight = 56,
                            [!TextBox.TextProperty] = new Binding("AddressDraft", BindingMode.TwoWay),
                            Watermark = Strings.AddressPlaceholder,
                        },
                        CreateText("cd-section-label", Strings.FieldPhoneNumbers),
                        new ItemsControl
                        {
                            [!ItemsControl.ItemsSourceProperty] = new Binding("PhoneDrafts"),
                            ItemTemplate = new FuncDataTemplate<EditableTextItem>((item, _) => CreatePhoneNumberEditor(item)),
                        },
                        CreateAddButton("AddPhoneCommand", Strings.AddPhoneNumber),
                        new TextBlock
                        {
                            Classes = { "cd-section-label" },
                            Text = Strings.FieldEmailAddresses,
                            Margin = new Thickness(0, 14, 0, 6),
                        },
                        new ItemsControl
                        {
                            [!ItemsControl.ItemsSourceProperty] = new Binding("EmailDrafts"),
                            ItemTemplate = new FuncDataTemplate<EditableTextItem>((item, _) => CreateEmailAddressEditor(item)),
                        },
                        CreateAddButton("AddEmailCommand", Strings.AddEmail),
                    },
                },
            },
        },
    };

    /// <summary>
    /// The read view lists EmergencyContacts, with an em dash when HasEmergencyContacts is false.
    /// The edit view lists EmergencyDrafts as EditableEmergencyContact rows. This is the only card
    /// whose header passes wrapTitle, so its longer title wraps inside the star column instead of
    /// being cut off beside the edit buttons.
    /// </summary>
    private Border CreateEmergencyContactSection() => new()
    {
        Classes = { "card", "section" },
        Child = new StackPanel
        {
            Children =
            {
                CreateSectionHeader(
                    Strings.EmergencyContact,
                    "IsSosEditing",
                    "BeginSosEditCommand",
                    "CancelSosEditCommand",
                    "SaveSosCommand",
                    Strings.EditEmergencyContactTooltip,
                    wrapTitle: true),
                new StackPanel
                {
                    [!Visual.IsVisibleProperty] = new Binding("!IsSosEditing"),
                    Children =
                    {
                        new ItemsControl
                        {
                            // Items here are EmergencyContact values shown by the read-only
                            // builder. The edit list below binds a different type,
                            // EditableEmergencyContact, to the editor builder.
                            [!ItemsControl.ItemsSourceProperty] = new Binding("EmergencyContacts"),
                            ItemTemplate = new FuncDataTemplate<EmergencyContact>((contact, _) => CreateEmergencyContactView(contact)),
                        },
                        CreateEmptyPlaceholder("HasEmergencyContacts"),
                    },
                },
                new StackPanel
                {
                    [!Visual.IsVisibleProperty] = new Binding("IsSosEditing"),
                    Children =
                    {
                        new TextBlock
                        {
                            Classes = { "cd-field-hint" },
                            Text = Strings.EmergencyContactHint,
                            Margin = new Thickness(0, 0, 0, 10),
                        },
                        new ItemsControl
                        {
                            [!ItemsControl.ItemsSourceProperty] = new Binding("EmergencyDrafts"),
                            ItemTemplate = new FuncDataTemplate<EditableEmergencyContact>((contact, _) => CreateEmergencyContactEditor(contact)),
                        },
                        CreateAddButton("AddEmergencyCommand", Strings.OutsidersAddPerson),
                    },
                },
            },
        },
    };

    /// <summary>
    /// Hidden whenever IsSelectedDeleted is true, because the deleted banner then offers restore
    /// and hard delete in place of soft delete and transfer.
    /// </summary>
    private static Border CreateDangerZone() => new()
    {
        Classes = { "card", "section", "danger-zone" },
        [!Visual.IsVisibleProperty] = new Binding("!IsSelectedDeleted"),
        Child = new StackPanel
        {
            Children =
            {
                new TextBlock
                {
                    Classes = { "section-label", "danger" },
                    Text = Strings.DangerZone,
                    Margin = new Thickness(0, 0, 0, 8),
                },
                new TextBlock
                {
                    Classes = { "card-subtitle" },
                    TextWrapping = TextWrapping.Wrap,
                    Text = Strings.SoftDeleteHint,
                    Margin = new Thickness(0, 0, 0, 12),
                },
                new StackPanel
                {
                    Classes = { "tr-zone-actions" },
                    Children =
                    {
                        new Button
                        {
                            // Soft delete sets an accessible name apart from its icon label, while
                            // the transfer button relies on its tooltip and label.
                            Classes = { "danger" },
                            [!Button.CommandProperty] = new Binding("SoftDeleteCommand"),
                            [AutomationProperties.NameProperty] = Strings.DeletePublisher,
                            Content = CreateIconLabel(AppIcon.Delete, Strings.DeletePublisherButtonLabel),
                        },
                        new Button
                        {
                            [!Button.CommandProperty] = new Binding("TransferCommand"),
                            [ToolTip.TipProperty] = Strings.TransferButtonTooltip,
                            Content = CreateIconLabel(AppIcon.Transfer, Strings.TransferButton),
                        },
                    },
                },
            },
        },
    };

    /// <summary>
    /// Builds the header shared by the three editable cards from binding path strings, so each card
    /// names only its own flag and commands. The edit button and the Cancel/Save pair both sit in
    /// column 1. They bind visibility to the editing flag with and without a leading '!', which
    /// Avalonia's binding syntax reads as boolean negation, so they swap places in the same cell.
    /// For example, with isEditingPath "IsContactEditing" the pencil shows while the flag is false,
    /// and Cancel/Save show while it is true.
    /// </summary>
    private static Grid CreateSectionHeader(
        string title,
        string isEditingPath,
        string editCommandPath,
        string cancelCommandPath,
        string saveCommandPath,
        string editAutomationName,
        bool wrapTitle = false)
    {
        // The title block is created apart from the grid so that wrapping can be switched on
        // before it is added.
        var titleBlock = new TextBlock
        {
            [Grid.ColumnProperty] = 0,
            Classes = { "section-label" },
            Text = title,
            VerticalAlignment = VerticalAlignment.Center,
        };
        if (wrapTitle)
        {
            titleBlock.TextWrapping = TextWrapping.Wrap;
        }

        // Column * holds the title and the Auto column holds the buttons, so the buttons keep
        // their size and the title takes the remaining width.
        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(0, 0, 0, 12),
            Children =
            {
                titleBlock,
                new Button
                {
                    [Grid.ColumnProperty] = 1,
                    Classes = { "icon-edit" },
                    [!Visual.IsVisibleProperty] = new Binding("!" + isEditingPath),
                    [!Button.CommandProperty] = new Binding(editCommandPath),
                    [AutomationProperties.NameProperty] = editAutomationName,
                    [ToolTip.TipProperty] = Strings.EditSectionTooltip,
                    Content = new FluentIcon { Icon = AppIcon.Edit },
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 1,
                    Orientation = Orientation.Horizontal,
                    Spacing = 8,
                    [!Visual.IsVisibleProperty] = new Binding(isEditingPath),
                    Children =
                    {
                        new Button
                        {
                            // Cancel and Save have no visibility bindings of their own, because
                            // the enclosing panel's binding shows or hides both together.
                            Classes = { "sm" },
                            Content = Strings.Cancel,
                            [!Button.CommandProperty] = new Binding(cancelCommandPath),
                        },
                        new Button
                        {
                            Classes = { "accent", "sm" },
                            Content = Strings.Save,
                            [!Button.CommandProperty] = new Binding(saveCommandPath),
                        },
                    },
                },
            },
        };
    }

    /// <summary>
    /// Places an icon beside text. This is the content used by the banner, danger-zone and add
    /// buttons, and the same icon-label class is applied by hand in the header's documents button.
    /// </summary>
    private static StackPanel CreateIconLabel(AppIcon icon, string text) => new()
    {
        Classes = { "icon-label" },
        Children =
        {
            new FluentIcon { Icon = icon },
            new TextBlock { Text = text },
        },
    };

    /// <summary>
    /// Left alignment keeps an add button at its natural width under its list instead of stretching
    /// it across the card.
    /// </summary>
    private static Button CreateAddButton(string commandPath, string text) => new()
    {
        HorizontalAlignment = HorizontalAlignment.Left,
        [!Button.CommandProperty] = new Binding(commandPath),
        Content = CreateIconLabel(AppIcon.Add, text),
    };

    /// <summary>
    /// Builds fixed text with one style class and is used for the labels of both the read and the
    /// edit modes.
    /// </summary>
    private static TextBlock CreateText(string className, string text) => new()
    {
        Classes = { className },
        Text = text,
    };

    /// <summary>
    /// Every single-value field in the read views is built here, with EmptyToEmDashConverter on its
    /// binding. Lists use CreateEmptyPlaceholder instead, since they have no single value to
    /// convert.
    /// </summary>
    private static TextBlock CreateFieldValue(string path) => new()
    {
        Classes = { "field-value" },
        [!TextBlock.TextProperty] = new Binding(path) { Converter = EmptyToEmDashConverter.Instance },
    };

    /// <summary>
    /// Shows a literal em dash beside a list. The '!' prefix negates the flag, so with hasItemsPath
    /// "HasPhones" the dash shows exactly while HasPhones is false. The list itself stays in place,
    /// empty, next to it.
    /// </summary>
    private static TextBlock CreateEmptyPlaceholder(string hasItemsPath) => new()
    {
        Classes = { "field-value", "empty" },
        Text = "—",
        [!Visual.IsVisibleProperty] = new Binding("!" + hasItemsPath),
    };

    /// <summary>
    /// Lays out two controls side by side in equal star columns, with a fixed 16-unit gutter column
    /// between them that holds no child.
    /// </summary>
    private static Grid CreateTwoColumnRow(Control left, Control right)
    {
        // Grid.Column is set on the caller's controls themselves before they are added, so they
        // come back carrying columns 0 and 2. The right control goes to column 2 so that it skips
        // the gutter.
        Grid.SetColumn(left, 0);
        Grid.SetColumn(right, 2);
        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,16,*"),
            Children = { left, right },
        };
    }

    /// <summary>
    /// The picker stretches to fill its half of a two-column row. It binds SelectedDate two-way
    /// through DateOfBirthStringConverter, and that converter serves the baptism draft as well as
    /// the birth date.
    /// </summary>
    private static CalendarDatePicker CreateDatePicker(string path) => new()
    {
        HorizontalAlignment = HorizontalAlignment.Stretch,
        [!CalendarDatePicker.SelectedDateProperty] = new Binding(path, BindingMode.TwoWay)
        {
            Converter = DateOfBirthStringConverter.Instance,
        },
    };

    /// <summary>
    /// Builds one radio button for one enum value. Its IsChecked binds two-way to the draft
    /// property through EnumToBoolConverter, with value passed as the converter parameter, so each
    /// button in a group carries its own value to the converter. Buttons sharing a GroupName
    /// exclude each other, while the office, pioneer and hope groups stay independent, so choosing
    /// Elder does not clear the pioneer choice.
    /// </summary>
    private static RadioButton CreateChoice(string groupName, string label, string path, object value) => new()
    {
        GroupName = groupName,
        Content = label,
        Margin = new Thickness(0, 0, 20, 0),
        [!ToggleButton.IsCheckedProperty] = new Binding(path, BindingMode.TwoWay)
        {
            Converter = EnumToBoolConverter.Instance,
            ConverterParameter = value,
        },
    };

    // The item builders the sections call, over the templates the other parts of this panel hold.
    private static Panel? CreatePrivilegeChipsPanel() => ChipsPanelTemplate.Build();

    /// <summary>
    /// Each builder hands its item to a template's Build method and applies the null-forgiving '!'.
    /// That operator only silences the nullable warning and adds no runtime check.
    /// </summary>
    private static Control CreatePrivilegeChip(string chip) => ChipTemplate.Build(chip)!;

    /// <summary>
    /// Phones and emails in the read view come from two different templates, so each list can keep
    /// its own look.
    /// </summary>
    private static Control CreatePhoneNumberText(string phone) => FieldValueTemplate.Build(phone)!;

    private static Control CreateEmailAddressText(string email) => SecondFieldValueTemplate.Build(email)!;

    /// <summary>
    /// Phone and email edit rows both take an EditableTextItem but come from separate templates.
    /// </summary>
    private static Control CreatePhoneNumberEditor(EditableTextItem item) => PhoneRowTemplate.Build(item)!;

    private static Control CreateEmailAddressEditor(EditableTextItem item) => EmailRowTemplate.Build(item)!;

    /// <summary>
    /// Builds the edit rows for emergency contacts. The read-only rows are built by
    /// CreateEmergencyContactView instead of a template.
    /// </summary>
    private static Control CreateEmergencyContactEditor(EditableEmergencyContact contact) => ContactRowTemplate.Build(contact)!;

    /// <summary>An emergency contact read-only: the name, and the phone beside it.</summary>
    private static Control CreateEmergencyContactView(EmergencyContact contact) => new Grid
    {
        ColumnDefinitions = new ColumnDefinitions("*,Auto"),
        Margin = new Thickness(0, 3, 0, 3),
        Children =
        {
            new TextBlock { Classes = { "kv-label" }, Text = contact?.Name },
            new TextBlock { Classes = { "kv-value-plain" }, Text = contact?.Phone, [Grid.ColumnProperty] = 1 },
        },
    };
}
