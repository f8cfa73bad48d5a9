/*
 * Builds the visual tree of one outsider period card in code, without markup: a header with a
 * title and status badge, a responsible-elder picker, a contact row with result segments and a
 * contact date, a notes box, and a deadline block with an inline editor. BuildPeriodCard stacks
 * these sections in order, and each helper returns a self-contained control. Their bindings
 * resolve against the DataContext the card inherits. Appearance is set only through class names,
 * so the look depends on style selectors that match those classes. Several bindings are TwoWay, so
 * user input writes straight back into the bound view model.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.Outsiders.Views;

/// <summary>Иновірці — контрольні дзвінки.</summary>
public partial class OutsidersView : UserControl
{
    /// <summary>
    /// Builds one period card entirely in code; every binding path is resolved against the card's
    /// DataContext, so the view model set there must expose IsDone, IsOverdue, Title,
    /// StatusLabel and the other names used below.
    /// </summary>
    private static Control BuildPeriodCard()
    {
        var card = new Border();
        card.Classes.Add("out-period");
        // BindClass adds the class while the bound value is true and removes it when it turns
        // false, so done and overdue styling switch as the view model changes.
        card.BindClass("is-done", new Binding("IsDone"), null);
        card.BindClass("is-overdue", new Binding("IsOverdue"), null);

        // The StackPanel lays the sections out vertically in the order they are added, so changing
        // the order of the Add calls changes the order on the card.
        var root = new StackPanel();
        card.Child = root;

        root.Children.Add(BuildHead());
        root.Children.Add(BuildElderField());
        root.Children.Add(BuildContactRow());
        root.Children.Add(BuildNotesField());
        root.Children.Add(BuildDeadline());

        return card;
    }

    private static Control BuildHead()
    {
        var head = new StackPanel();
        head.Classes.Add("out-period-head");

        var title = new TextBlock();
        title.Classes.Add("out-period-title");
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        head.Children.Add(title);

        var badge = new Border();
        badge.Classes.Add("status-badge");
        // Each badge class has its own flag. If the view model raises more than one flag at once,
        // the badge carries several classes and style precedence decides the look.
        badge.BindClass("s-good", new Binding("IsDone"), null);
        badge.BindClass("s-avg", new Binding("IsPending"), null);
        badge.BindClass("s-below", new Binding("IsOverdue"), null);
        badge.BindClass("s-limited", new Binding("IsFailed"), null);

        var badgeContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5d
        };
        // Nothing is set on this ellipse here, so it is visible only if styles give it a size and
        // a fill.
        badgeContent.Children.Add(new Ellipse());
        var statusText = new TextBlock();
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusLabel"));
        badgeContent.Children.Add(statusText);
        badge.Child = badgeContent;

        head.Children.Add(badge);
        return head;
    }

    private static Control BuildElderField()
    {
        var field = new StackPanel();
        field.Classes.Add("out-field");

        // "*,Auto" gives the label all the remaining width and the link button only the width it
        // needs, on the right.
        var labelRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto")
        };

        var label = FieldLabel(Strings.OutsidersResponsibleElder);
        label.VerticalAlignment = VerticalAlignment.Center;
        labelRow.Children.Add(label);

        var sameAsFirst = new Button
        {
            Content = Strings.OutsidersSameAsFirst
        };
        // This places the link in the Auto column; without it the button would overlap the label
        // in column 0.
        Grid.SetColumn(sameAsFirst, 1);
        sameAsFirst.Classes.Add("out-link");
        // The link appears only while IsSecond is true, so the first period never offers to copy
        // from itself.
        sameAsFirst.Bind(Visual.IsVisibleProperty, new Binding("IsSecond"));
        sameAsFirst.Bind(Button.CommandProperty, new Binding("CopyResponsibleFromOtherCommand"));
        ToolTip.SetTip(sameAsFirst, Strings.OutsidersSameAsFirstTooltip);
        labelRow.Children.Add(sameAsFirst);

        field.Children.Add(labelRow);

        var elders = new ComboBox
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            ItemTemplate = new FuncDataTemplate<ElderOption>((_, _) => BuildElderOption())
        };
        elders.Bind(ItemsControl.ItemsSourceProperty, new Binding("Elders"));
        // TwoWay makes choosing an elder write Responsible back. For a preset Responsible to show
        // as selected, it has to be one of the objects in Elders.
        elders.Bind(ComboBox.SelectedItemProperty, new Binding("Responsible") { Mode = BindingMode.TwoWay });
        field.Children.Add(elders);

        return field;
    }

    private static Control BuildContactRow()
    {
        // A WrapPanel lets the date field drop below the result selector when the card is too
        // narrow for both side by side.
        var row = new WrapPanel();
        row.Classes.Add("out-contact-row");

        var resultField = new StackPanel();
        resultField.Classes.Add("out-field");
        resultField.Children.Add(FieldLabel(Strings.OutsidersResultLabel));

        var segmented = new Border();
        segmented.Classes.Add("filter-segmented");
        var segments = new StackPanel
        {
            Orientation = Orientation.Horizontal
        };
        // The three radio buttons share a parent, so checking one unchecks the others. Their
        // TwoWay IsChecked bindings push every one of those changes back to the matching result
        // flags.
        segments.Children.Add(ResultSegment("result-none", "ResultIsNotAttempted", AppIcon.Circle, Strings.OutsidersResultNotAttempted));
        segments.Children.Add(ResultSegment("result-ok", "ResultIsSucceeded", AppIcon.CheckmarkCircle, Strings.OutsidersResultSucceeded));
        segments.Children.Add(ResultSegment("result-fail", "ResultIsFailed", AppIcon.DismissCircle, Strings.OutsidersResultFailed));
        segmented.Child = segments;
        resultField.Children.Add(segmented);

        row.Children.Add(resultField);

        var dateField = new StackPanel();
        dateField.Classes.Add("out-field");
        dateField.Children.Add(FieldLabel(Strings.OutsidersContactDate));

        // With the custom format, day 5 of month 3 shows as "05.03." followed by the four-digit
        // year.
        var contactDate = new CalendarDatePicker
        {
            SelectedDateFormat = CalendarDatePickerFormat.Custom,
            CustomDateFormatString = "dd.MM.yyyy",
            HorizontalAlignment = HorizontalAlignment.Left
        };
        contactDate.Bind(CalendarDatePicker.SelectedDateProperty, new Binding("ContactDate") { Mode = BindingMode.TwoWay });
        // The contact date is disabled while no attempt has been recorded (HasResult).
        contactDate.Bind(InputElement.IsEnabledProperty, new Binding("HasResult"));
        dateField.Children.Add(contactDate);

        row.Children.Add(dateField);
        return row;
    }

    private static Control ResultSegment(string resultClass, string checkedPath, AppIcon icon, string text)
    {
        var segment = new RadioButton();
        segment.Classes.Add("filter-segment");
        segment.Classes.Add(resultClass);
        // checkedPath is a property name looked up on the DataContext at runtime, so a misspelled
        // name only leaves the segment unbound and raises no compile error.
        segment.Bind(RadioButton.IsCheckedProperty, new Binding(checkedPath) { Mode = BindingMode.TwoWay });

        var content = new StackPanel();
        var glyph = new FluentIcon
        {
            Icon = icon
        };
        glyph.Classes.Add("icon-14");
        content.Children.Add(glyph);
        content.Children.Add(new TextBlock { Text = text });
        segment.Content = content;

        return segment;
    }

    private static Control BuildNotesField()
    {
        var field = new StackPanel();
        field.Classes.Add("out-field");
        field.Children.Add(FieldLabel(Strings.OutsidersContactNotes));

        var notes = new TextBox
        {
            Watermark = Strings.OutsidersContactNotesPlaceholder
        };
        notes.Classes.Add("cd-input");
        notes.Classes.Add("out-notes");
        // With the LostFocus trigger, AdditionalInfo is updated once when the box loses focus, not
        // on each keystroke.
        notes.Bind(TextBox.TextProperty, new Binding("AdditionalInfo")
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
        });
        field.Children.Add(notes);

        return field;
    }

    private static Control BuildDeadline()
    {
        var meta = new Border();
        meta.Classes.Add("out-deadline-meta");

        var content = new StackPanel();
        meta.Child = content;

        var line = new StackPanel();
        line.Classes.Add("out-deadline-line");

        var deadlineText = new TextBlock();
        deadlineText.Classes.Add("out-deadline-text");
        deadlineText.Bind(TextBlock.TextProperty, new Binding("DeadlineText"));
        line.Children.Add(deadlineText);

        var change = new Button
        {
            Content = Strings.OutsidersChangeDeadline
        };
        change.Classes.Add("out-link");
        // The "!" prefix negates the bound value. The Change link therefore shows only while the
        // editor below is hidden, and the two swap when IsEditingDeadline flips.
        change.Bind(Visual.IsVisibleProperty, new Binding("!IsEditingDeadline"));
        change.Bind(Button.CommandProperty, new Binding("BeginEditDeadlineCommand"));
        line.Children.Add(change);

        var restore = new Button
        {
            Content = Strings.OutsidersRestoreSharedDeadline
        };
        restore.Classes.Add("out-link");
        // The restore link is visible only while DeadlineManual is true, so it appears only after
        // a per-person deadline has been set.
        restore.Bind(Visual.IsVisibleProperty, new Binding("DeadlineManual"));
        restore.Bind(Button.CommandProperty, new Binding("ResetDeadlineCommand"));
        line.Children.Add(restore);

        content.Children.Add(line);

        var editor = new StackPanel();
        editor.Classes.Add("out-deadline-editor");
        // The editor's visibility uses the same flag as the Change link, not negated, so exactly
        // one of the two is shown at any time.
        editor.Bind(Visual.IsVisibleProperty, new Binding("IsEditingDeadline"));

        var deadlinePicker = new CalendarDatePicker
        {
            SelectedDateFormat = CalendarDatePickerFormat.Custom,
            CustomDateFormatString = "dd.MM.yyyy"
        };
        // A date picked while the editor is open becomes the person's own deadline; OK closes
        // the editor.
        deadlinePicker.Bind(CalendarDatePicker.SelectedDateProperty, new Binding("Deadline") { Mode = BindingMode.TwoWay });
        editor.Children.Add(deadlinePicker);

        var confirm = new Button
        {
            Content = "OK"
        };
        confirm.Classes.Add("sm");
        confirm.Bind(Button.CommandProperty, new Binding("EndEditDeadlineCommand"));
        editor.Children.Add(confirm);

        content.Children.Add(editor);
        return meta;
    }

    /// <summary>
    /// Shared helper that gives every field caption the same class, so all captions on the card are
    /// styled alike.
    /// </summary>
    private static TextBlock FieldLabel(string text)
    {
        var label = new TextBlock
        {
            Text = text
        };
        label.Classes.Add("cd-field-label");
        return label;
    }
}
