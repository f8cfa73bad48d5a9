/*
 * Builds the whole contact import wizard view in code: a surface holding a DockPanel with a footer
 * of navigation buttons, a header with a three-step stepper and a title, and a scrolling body with
 * five pages. Each page, button group and stepper state is a control whose visibility, classes or
 * command are bound by path through the inherited DataContext to ContactImportWizardViewModel. The
 * view model alone decides which page and which buttons show, and nothing here switches pages
 * directly. BuildLayout passes one NameScope to the helpers so they can register named controls
 * into it, and attaches and completes that scope only after the tree is built. Cancel and the
 * write-errors toggle use click handlers on the view instead of commands.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views
{
    public partial class ContactImportWizardView
    {
        /// <summary>
        /// Assembles the tree and attaches a single name scope to the root. The CreateX helpers get
        /// the same scope and register names into it while they build, which must happen before
        /// Complete marks the scope as finished at the end.
        /// </summary>
        private static void BuildLayout(ContactImportWizardView root)
        {
            var nameScope = new NameScope();

            var surface = new Border();
            surface.Classes.Add("dialog-surface");
            surface.Classes.Add("wizard-wide");
            root.Content = surface;

            var dock = new DockPanel { LastChildFill = true };
            surface.Child = dock;

            // DockPanel lays out its children in order, and with LastChildFill it gives the
            // leftover space to the last child. The footer is added first so it claims the bottom
            // edge, the header second for the top, and the body last so it fills the space between
            // them. Moving the body earlier would leave it docked to the left instead of filling.
            dock.Children.Add(CreateFooter(root, nameScope));
            dock.Children.Add(CreateHeader());
            dock.Children.Add(CreateBody(root, nameScope));

            // Attaching and completing the scope only after all three parts are built means every
            // name registered by the helpers is in place before the scope is closed.
            NameScope.SetNameScope(root, nameScope);
            nameScope.Complete();
        }

        /// <summary>
        /// Builds the bottom bar from two button groups that replace each other. One group holds
        /// Close for the result page, and the other holds the step buttons for every other page.
        /// </summary>
        private static Border CreateFooter(ContactImportWizardView root, NameScope nameScope)
        {
            var footer = new Border();
            DockPanel.SetDock(footer, Dock.Bottom);
            footer.Classes.Add("dialog-footer");
            footer.Classes.Add("docked");

            var footerGrid = new Grid();
            footerGrid.Classes.Add("wizard-footer");
            footer.Child = footerGrid;

            // Shown only while IsResultPage is true. Its single Close button runs CompleteCommand.
            var resultButtons = new StackPanel();
            resultButtons.Classes.Add("wizard-footer-buttons");
            resultButtons.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.IsResultPage)));
            footerGrid.Children.Add(resultButtons);

            var closeButton = new Button { Content = Strings.Close };
            closeButton.Classes.Add("accent");
            closeButton.Bind(Button.CommandProperty, new Binding(nameof(ContactImportWizardViewModel.CompleteCommand)));
            resultButtons.Children.Add(closeButton);

            var stepButtons = new StackPanel();
            stepButtons.Classes.Add("wizard-footer-buttons");
            // The "!" prefix negates the bound value, so this group shows exactly when the result
            // group is hidden. Binding IsEnabled to !IsWorking disables Back, Cancel, Next and
            // Import together while the view model reports work in progress.
            stepButtons.Bind(Visual.IsVisibleProperty, new Binding("!" + nameof(ContactImportWizardViewModel.IsResultPage)));
            stepButtons.Bind(InputElement.IsEnabledProperty, new Binding("!" + nameof(ContactImportWizardViewModel.IsWorking)));
            footerGrid.Children.Add(stepButtons);

            var backButton = new Button { Content = Strings.WizardBack };
            backButton.Bind(Button.CommandProperty, new Binding(nameof(ContactImportWizardViewModel.BackCommand)));
            // Back and Cancel take turns in the same place. Back shows once HasRunResult is true
            // and Cancel only while it is false, so exactly one of them is visible at any time.
            backButton.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.HasRunResult)));
            stepButtons.Children.Add(backButton);

            // Cancel is the only footer button wired to a click handler on the view instead of a
            // command. It is also registered as CancelButton in the shared scope.
            var cancelButton = new Button { Content = Strings.Cancel, Name = "CancelButton" };
            nameScope.Register("CancelButton", cancelButton);
            cancelButton.Click += root.OnCancelClick;
            cancelButton.Bind(Visual.IsVisibleProperty, new Binding("!" + nameof(ContactImportWizardViewModel.HasRunResult)));
            stepButtons.Children.Add(cancelButton);

            // Next and Import both execute NextCommand, and only their label and visibility
            // differ. Import shows on the import page and Next everywhere else, so the command
            // decides what moving forward means for the current step.
            var nextButton = new Button { Content = Strings.WizardNext };
            nextButton.Classes.Add("accent");
            nextButton.Bind(Button.CommandProperty, new Binding(nameof(ContactImportWizardViewModel.NextCommand)));
            nextButton.Bind(Visual.IsVisibleProperty, new Binding("!" + nameof(ContactImportWizardViewModel.IsImportPage)));
            stepButtons.Children.Add(nextButton);

            var importButton = new Button { Content = Strings.ImportMenuAction };
            importButton.Classes.Add("accent");
            importButton.Bind(Button.CommandProperty, new Binding(nameof(ContactImportWizardViewModel.NextCommand)));
            importButton.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.IsImportPage)));
            stepButtons.Children.Add(importButton);

            return footer;
        }

        /// <summary>
        /// Builds the top area: the stepper row, shown only when ShowStepper is true, and below it
        /// a title bound to StepTitle. Both follow the view model without being rebuilt.
        /// </summary>
        private static StackPanel CreateHeader()
        {
            var header = new StackPanel();
            DockPanel.SetDock(header, Dock.Top);
            header.Spacing = 0;

            var stepper = new StackPanel();
            stepper.Classes.Add("wizard-stepper");
            stepper.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.ShowStepper)));
            header.Children.Add(stepper);

            // Each step gets an active path and an optional done path. Step 1 is done whenever the
            // file step is not active, step 2 is done on the import page, and step 3 has no done
            // state. On the review step, for example, circle 1 carries done, circle 2 carries
            // active and circle 3 carries neither.
            stepper.Children.Add(CreateStepItem("1", Strings.StepLabelFile,
                nameof(ContactImportWizardViewModel.IsFileStepActive),
                "!" + nameof(ContactImportWizardViewModel.IsFileStepActive)));
            // Connectors are plain styled borders placed between the items and carry no bindings.
            stepper.Children.Add(CreateStepConnector());
            stepper.Children.Add(CreateStepItem("2", Strings.StepLabelReview,
                nameof(ContactImportWizardViewModel.IsReviewStepActive),
                nameof(ContactImportWizardViewModel.IsImportPage)));
            stepper.Children.Add(CreateStepConnector());
            stepper.Children.Add(CreateStepItem("3", Strings.StepLabelSummary,
                nameof(ContactImportWizardViewModel.IsImportPage),
                null));

            var title = new TextBlock();
            title.Classes.Add("dialog-title");
            title.Bind(TextBlock.TextProperty, new Binding(nameof(ContactImportWizardViewModel.StepTitle)));
            header.Children.Add(title);

            return header;
        }

        /// <summary>
        /// Returns a circle holding the step number above a label. The circle's active class
        /// follows activePath, and its done class follows donePath only when one is given; a null
        /// donePath creates no done binding. The label only ever takes the active class, never
        /// done. BindClass adds the class while the bound value is true and removes it otherwise.
        /// </summary>
        private static StackPanel CreateStepItem(string number, string label, string activePath, string? donePath)
        {
            var item = new StackPanel();
            item.Classes.Add("wizard-stepper-item");

            var circle = new Border();
            circle.Classes.Add("wizard-step-circle");
            circle.BindClass("active", new Binding(activePath), null);
            if (donePath != null)
            {
                circle.BindClass("done", new Binding(donePath), null);
            }
            circle.Child = new TextBlock { Text = number };
            item.Children.Add(circle);

            var labelText = new TextBlock();
            labelText.Classes.Add("wizard-step-label");
            labelText.BindClass("active", new Binding(activePath), null);
            labelText.Text = label;
            item.Children.Add(labelText);

            return item;
        }

        private static Border CreateStepConnector()
        {
            var connector = new Border();
            connector.Classes.Add("wizard-stepper-connector");
            return connector;
        }

        /// <summary>
        /// Stacks all five pages in one panel inside a scroll viewer. Every page stays in the tree,
        /// and each page's IsVisible is bound to its own flag, so which page shows depends only on
        /// the view model. If two flags were true at once, both pages would appear, in the order
        /// they are added here.
        /// </summary>
        private static ScrollViewer CreateBody(ContactImportWizardView root, NameScope nameScope)
        {
            var scroll = new ScrollViewer();
            scroll.Classes.Add("wizard-scroll");
            scroll.VerticalAlignment = VerticalAlignment.Stretch;

            var pages = new StackPanel { Spacing = 0 };
            scroll.Content = pages;

            pages.Children.Add(CreateFilePage(nameScope));
            pages.Children.Add(CreateReviewPage());
            pages.Children.Add(CreateWorkingPage(nameScope));
            pages.Children.Add(CreateImportPage());
            pages.Children.Add(CreateResultPage(root, nameScope));

            return scroll;
        }

        /// <summary>
        /// File selection page, visible while IsFileStepActive is true.
        /// </summary>
        private static StackPanel CreateFilePage(NameScope nameScope)
        {
            var page = new StackPanel();
            page.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.IsFileStepActive)));
            page.Spacing = 0;

            var intro = new TextBlock();
            intro.Classes.Add("dialog-body");
            intro.Margin = new Thickness(0, 0, 0, 16);
            // Inlines is nullable on TextBlock, hence the null-forgiving operator. The intro is
            // two runs joined by a space, so that only the second sentence is set in semibold.
            intro.Inlines!.Add(new Run { Text = Strings.ContactImportFileIntro });
            intro.Inlines.Add(" ");
            intro.Inlines.Add(new Run { Text = Strings.ExcelFilesNotModified, FontWeight = FontWeight.SemiBold });
            page.Children.Add(intro);

            var field = new StackPanel();
            field.Classes.Add("form-field");
            page.Children.Add(field);

            var fieldLabel = new TextBlock { Text = Strings.ContactSheetsFieldLabel };
            fieldLabel.Classes.Add("dialog-field-label");
            field.Children.Add(fieldLabel);

            // Here the drop zone is only marked as a drop target and registered as DropZone in the
            // shared scope. No drag-and-drop handler is attached in this method.
            var dropZone = new Border { Name = "DropZone" };
            dropZone.Classes.Add("contact-dropzone");
            nameScope.Register("DropZone", dropZone);
            DragDrop.SetAllowDrop(dropZone, true);
            field.Children.Add(dropZone);

            var dropContent = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Spacing = 6
            };
            dropZone.Child = dropContent;

            var dropIcon = new FluentIcon { Icon = AppIcon.Document };
            dropIcon.Classes.Add("contact-dropzone-icon");
            dropIcon.Classes.Add("icon-24");
            dropIcon.Classes.Add("icon-muted");
            dropContent.Children.Add(dropIcon);

            var dropText = new TextBlock
            {
                Text = Strings.DragSheetsHere,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            dropText.Classes.Add("contact-dropzone-text");
            dropContent.Children.Add(dropText);

            var addFilesButton = new Button { Content = Strings.AddFilesAction };
            addFilesButton.Bind(Button.CommandProperty, new Binding(nameof(ContactImportWizardViewModel.AddFilesCommand)));
            addFilesButton.HorizontalAlignment = HorizontalAlignment.Center;
            dropContent.Children.Add(addFilesButton);

            // Lists the chosen files below the drop zone. The template's "." path binds each
            // TextBlock to the item itself, which is a display-name string from
            // ChosenFileDisplayNames.
            var chosenFiles = new ItemsControl();
            chosenFiles.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(ContactImportWizardViewModel.ChosenFileDisplayNames)));
            chosenFiles.Margin = new Thickness(0, 10, 0, 0);
            chosenFiles.ItemTemplate = new FuncDataTemplate<string>((_, _) =>
            {
                var fileName = new TextBlock();
                fileName.Bind(TextBlock.TextProperty, new Binding("."));
                return fileName;
            });
            field.Children.Add(chosenFiles);

            var fieldHint = new TextBlock { Text = Strings.ContactSheetsFieldHint };
            fieldHint.Classes.Add("dialog-field-hint");
            fieldHint.Classes.Add("no-italic");
            field.Children.Add(fieldHint);

            return page;
        }

        /// <summary>
        /// Review page, visible while IsReviewStepActive is true.
        /// </summary>
        private static StackPanel CreateReviewPage()
        {
            var page = new StackPanel();
            page.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.IsReviewStepActive)));
            page.Spacing = 0;

            var intro = new TextBlock();
            intro.Classes.Add("dialog-body");
            intro.Margin = new Thickness(0, 0, 0, 12);
            // Three runs with the middle word in semibold, with spaces added as separate inlines
            // between them.
            intro.Inlines!.Add(new Run { Text = Strings.ContactReviewIntroPart1 });
            intro.Inlines.Add(" ");
            intro.Inlines.Add(new Run { Text = Strings.ReplacesWord, FontWeight = FontWeight.SemiBold });
            intro.Inlines.Add(" ");
            intro.Inlines.Add(new Run { Text = Strings.ContactReviewIntroPart3 });
            page.Children.Add(intro);

            // The hint's text comes from ReviewRowCountHint, but its visibility is bound to
            // ShowFailedSummaryHint. That is the same flag that marks unresolved rows on the
            // import page.
            var rowCountHint = new TextBlock();
            rowCountHint.Classes.Add("dialog-field-hint");
            rowCountHint.Classes.Add("warning");
            rowCountHint.Classes.Add("no-italic");
            rowCountHint.Bind(TextBlock.TextProperty, new Binding(nameof(ContactImportWizardViewModel.ReviewRowCountHint)));
            rowCountHint.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.ShowFailedSummaryHint)));
            rowCountHint.Margin = new Thickness(0, 0, 0, 10);
            page.Children.Add(rowCountHint);

            // Star column 1 stays empty and takes the spare width. This keeps the checkbox at the
            // left edge and pushes Expand all, the dot separator and Collapse all to the right in
            // columns 2 to 4.
            var toolbar = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto,Auto") };
            toolbar.Classes.Add("contact-toolbar");
            page.Children.Add(toolbar);

            var allMatchedFilter = new CheckBox();
            Grid.SetColumn(allMatchedFilter, 0);
            // This binding is two-way, so ticking the box writes back to the view model, which
            // then hides the matched sections. The content is the wizard's DisplayLabel.
            allMatchedFilter.Bind(ToggleButton.IsCheckedProperty, new Binding(nameof(ContactImportWizardViewModel.FilterAllRowsMatchedStorageState)) { Mode = BindingMode.TwoWay });
            allMatchedFilter.Bind(ContentControl.ContentProperty, new Binding("DisplayLabel"));
            toolbar.Children.Add(allMatchedFilter);

            var expandAllButton = new Button { Content = Strings.ExpandAllAction };
            Grid.SetColumn(expandAllButton, 2);
            expandAllButton.Classes.Add("contact-linkbtn");
            expandAllButton.Bind(Button.CommandProperty, new Binding(nameof(ContactImportWizardViewModel.ExpandAllReviewSectionsCommand)));
            toolbar.Children.Add(expandAllButton);

            var separator = new TextBlock { Text = "·" };
            Grid.SetColumn(separator, 3);
            separator.Classes.Add("contact-linkbtn-sep");
            toolbar.Children.Add(separator);

            var collapseAllButton = new Button { Content = Strings.CollapseAllAction };
            Grid.SetColumn(collapseAllButton, 4);
            collapseAllButton.Classes.Add("contact-linkbtn");
            collapseAllButton.Bind(Button.CommandProperty, new Binding(nameof(ContactImportWizardViewModel.CollapseAllReviewSectionsCommand)));
            toolbar.Children.Add(collapseAllButton);

            // Each item in ReviewSections is built by CreateReviewSection. The template passes in
            // a name scope made for that one item, so every section can register its own RowTitle
            // without clashing with the others or with the view's shared scope.
            var sections = new ItemsControl();
            sections.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(ContactImportWizardViewModel.ReviewSections)));
            sections.ItemTemplate = new FuncDataTemplate<ContactReviewSectionViewModel>((_, scope) => CreateReviewSection(scope));
            page.Children.Add(sections);

            var allMatchedHint = new TextBlock { Text = Strings.AllRowsMatchedHiddenHint };
            allMatchedHint.Classes.Add("contact-field-muted");
            allMatchedHint.Margin = new Thickness(2, 8, 0, 0);
            // Visibility is controlled only by ShowReviewAllMatchedHint; the filter checkbox above
            // does not touch this hint directly.
            allMatchedHint.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.ShowReviewAllMatchedHint)));
            page.Children.Add(allMatchedHint);

            return page;
        }

        /// <summary>
        /// Builds one review row for a ContactReviewSectionViewModel: a tag button, a title and an
        /// action picker on one grid line, followed by detail lines that show only when the section
        /// is expanded. The whole section hides while IsHidden is true.
        /// </summary>
        private static Control CreateReviewSection(INameScope scope)
        {
            var section = new StackPanel { Spacing = 0 };
            section.Bind(Visual.IsVisibleProperty, new Binding("!" + nameof(ContactReviewSectionViewModel.IsHidden)));

            var row = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto") };
            row.Classes.Add("contact-row");
            section.Children.Add(row);

            var tagButton = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(tagButton, 0);
            tagButton.Classes.Add("contact-rowtag");
            // Clicking the tag toggles the section through ToggleExpandedCommand, and the tag's
            // text comes from TagLabel.
            tagButton.Bind(Button.CommandProperty, new Binding(nameof(ContactReviewSectionViewModel.ToggleExpandedCommand)));
            var tagText = new TextBlock();
            tagText.Classes.Add("contact-rowtag-text");
            tagText.Bind(TextBlock.TextProperty, new Binding(nameof(ContactReviewSectionViewModel.TagLabel)));
            tagButton.Content = tagText;
            row.Children.Add(tagButton);

            var rowTitle = new TextBlock { Name = "RowTitle" };
            Grid.SetColumn(rowTitle, 1);
            rowTitle.Classes.Add("contact-row-title");
            // Registered in the per-item scope handed in by the template, not in the view's shared
            // scope.
            scope.Register("RowTitle", rowTitle);
            rowTitle.Bind(TextBlock.TextProperty, new Binding(nameof(ContactReviewSectionViewModel.Title)));
            row.Children.Add(rowTitle);

            // The row's action: update one of the matched publishers, add a new one, or skip.
            var action = new ComboBox { DisplayMemberBinding = new Binding(nameof(ContactActionOption.Label)) };
            Grid.SetColumn(action, 2);
            action.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(ContactReviewSectionViewModel.Actions)));
            // The selection is two-way, so picking an entry writes it to SelectedAction. A
            // SelectedAction set by the view model only appears as selected if it is one of the
            // items in Actions. Each entry is displayed through its Label.
            action.Bind(SelectingItemsControl.SelectedItemProperty, new Binding(nameof(ContactReviewSectionViewModel.SelectedAction)) { Mode = BindingMode.TwoWay });
            row.Children.Add(action);

            // The separator and the line list share the IsExpanded binding, so they appear and
            // disappear together.
            var separator = new Border { Margin = new Thickness(38, 6, 6, 0) };
            separator.Classes.Add("contact-separator");
            separator.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactReviewSectionViewModel.IsExpanded)));
            section.Children.Add(separator);

            var lines = new ItemsControl();
            lines.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactReviewSectionViewModel.IsExpanded)));
            lines.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(ContactReviewSectionViewModel.Lines)));
            // Each detail line shows a label and a value from the line view model. The icon chip
            // grid is visible only when that line's HasIcon is true.
            lines.ItemTemplate = new FuncDataTemplate<ContactReviewLineViewModel>((_, _) =>
            {
                var line = new StackPanel();
                line.Classes.Add("contact-rowfield");

                var iconChip = new Grid { Margin = new Thickness(0, 1, 0, 0) };
                iconChip.Classes.Add("contact-iconchip");
                iconChip.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactReviewLineViewModel.HasIcon)));
                line.Children.Add(iconChip);

                var lineLabel = new TextBlock();
                lineLabel.Classes.Add("contact-rowfield-label");
                lineLabel.Bind(TextBlock.TextProperty, new Binding(nameof(ContactReviewLineViewModel.Label)));
                line.Children.Add(lineLabel);

                var lineValue = new TextBlock();
                lineValue.Classes.Add("contact-rowfield-value");
                lineValue.Bind(TextBlock.TextProperty, new Binding(nameof(ContactReviewLineViewModel.Value)));
                line.Children.Add(lineValue);

                return line;
            });
            section.Children.Add(lines);

            return section;
        }

        /// <summary>
        /// Progress page, visible while IsWorking is true. The same flag disables the footer step
        /// buttons.
        /// </summary>
        private static StackPanel CreateWorkingPage(NameScope nameScope)
        {
            var page = new StackPanel();
            page.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.IsWorking)));
            page.Spacing = 0;

            var percentage = new TextBlock();
            percentage.Classes.Add("wizard-progress-pct");
            // StringFormat turns the bound number into text with a percent sign, so 42 shows as
            // "42%".
            percentage.Bind(TextBlock.TextProperty, new Binding(nameof(ContactImportWizardViewModel.FilterProgressPercentage)) { StringFormat = "{0}%" });
            page.Children.Add(percentage);

            // The fill sits inside the track, and neither of them has a size or any other property
            // bound here. Both are registered by name, as ProgressTrack and ProgressFill, in the
            // shared scope.
            var track = new Border { Name = "ProgressTrack" };
            track.Classes.Add("wizard-progress-track");
            nameScope.Register("ProgressTrack", track);
            var fill = new Border { Name = "ProgressFill" };
            fill.Classes.Add("wizard-progress-fill");
            nameScope.Register("ProgressFill", fill);
            track.Child = fill;
            page.Children.Add(track);

            var warning = new TextBlock { Text = Strings.SavingContactsProgress };
            warning.Classes.Add("wizard-progress-warning");
            page.Children.Add(warning);

            return page;
        }

        /// <summary>
        /// Pre-import summary, visible while IsImportPage is true. The same flag swaps Next for
        /// Import in the footer and marks step 3 as active.
        /// </summary>
        private static StackPanel CreateImportPage()
        {
            var page = new StackPanel();
            page.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.IsImportPage)));
            page.Spacing = 0;

            var group = new StackPanel();
            group.Classes.Add("wizard-kv-group");
            group.Spacing = 0;
            page.Children.Add(group);

            // Each row binds a flat Result* property on the view model, and the value sits in the
            // row's auto-sized right column.
            AddKeyValueRow(group, Strings.SheetRowsLabel, nameof(ContactImportWizardViewModel.ResultSheetRows));
            AddKeyValueRow(group, Strings.PublisherUpdatesLabel, nameof(ContactImportWizardViewModel.ResultUpdatedPublishers));
            AddKeyValueRow(group, Strings.FieldsToSaveLabel, nameof(ContactImportWizardViewModel.ResultFieldsToSave));
            AddKeyValueRow(group, Strings.NewActivePublishersLabel, nameof(ContactImportWizardViewModel.ResultNewActivePublishers));
            AddKeyValueRow(group, Strings.NewInactivePublishersLabel, nameof(ContactImportWizardViewModel.ResultNewInactivePublishers));
            AddKeyValueRow(group, Strings.SkippedRowsLabel, nameof(ContactImportWizardViewModel.ResultSkippedRows));
            // AddKeyValueRow returns the value TextBlock. This lets only the unresolved count take
            // the danger class while ShowFailedSummaryHint is true.
            var unresolvedValue = AddKeyValueRow(group, Strings.UnresolvedLabel, nameof(ContactImportWizardViewModel.ResultUnresolvedRows));
            unresolvedValue.BindClass("danger", new Binding(nameof(ContactImportWizardViewModel.ShowFailedSummaryHint)), null);

            var blockHint = new TextBlock { Text = Strings.UnresolvedRowsBlockHint };
            blockHint.Classes.Add("dialog-field-hint");
            blockHint.Classes.Add("danger");
            blockHint.Classes.Add("no-italic");
            // The block hint and the note below are bound to ShowFailedSummaryHint and its
            // negation, so exactly one of the two shows.
            blockHint.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.ShowFailedSummaryHint)));
            blockHint.Margin = new Thickness(0, 12, 0, 0);
            page.Children.Add(blockHint);

            var note = new TextBlock { Text = Strings.ExcelNotModifiedDbOnlyNote };
            note.Classes.Add("wizard-result-note");
            note.Bind(Visual.IsVisibleProperty, new Binding("!" + nameof(ContactImportWizardViewModel.ShowFailedSummaryHint)));
            note.Margin = new Thickness(0, 12, 0, 0);
            page.Children.Add(note);

            return page;
        }

        /// <summary>
        /// Post-import page, visible while IsResultPage is true.
        /// </summary>
        private static StackPanel CreateResultPage(ContactImportWizardView root, NameScope nameScope)
        {
            var page = new StackPanel();
            page.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.IsResultPage)));
            page.Spacing = 0;

            var intro = new TextBlock { Text = Strings.ImportCompleteIntro };
            intro.Classes.Add("wizard-result-intro");
            page.Children.Add(intro);

            var group = new StackPanel();
            group.Classes.Add("wizard-kv-group");
            group.Spacing = 0;
            page.Children.Add(group);

            // Unlike on the import page, these paths go through the RunResult object, so each
            // value is read from one of its members. The write-errors row shows the count of
            // RunResult.Failures.
            AddKeyValueRow(group, Strings.UpdatedPublishersLabel, "RunResult.UpdatedPublishers");
            AddKeyValueRow(group, Strings.SavedContactFieldsLabel, "RunResult.FieldsWritten");
            AddKeyValueRow(group, Strings.CreatedActiveLabel, "RunResult.CreatedActive");
            AddKeyValueRow(group, Strings.CreatedInactiveLabel, "RunResult.CreatedInactive");
            AddKeyValueRow(group, Strings.SkippedLabel, "RunResult.Skipped");
            var writeErrorsValue = AddKeyValueRow(group, Strings.WriteErrorsLabel, "RunResult.Failures.Count");
            // Works like the unresolved row on the import page: the returned value takes the
            // danger class while ShowWriteErrorsSummary is true. The failure panel below is shown
            // by the same flag.
            writeErrorsValue.BindClass("danger", new Binding(nameof(ContactImportWizardViewModel.ShowWriteErrorsSummary)), null);

            var failures = new StackPanel();
            failures.Bind(Visual.IsVisibleProperty, new Binding(nameof(ContactImportWizardViewModel.ShowWriteErrorsSummary)));
            page.Children.Add(failures);

            // The toggle's content is a composite panel, so an automation name is set explicitly
            // to give assistive technology a readable label. Clicks go to OnResultFailsToggleClick
            // on the view.
            var toggle = new Button();
            toggle.Classes.Add("wizard-collapsible-toggle");
            toggle.Click += root.OnResultFailsToggleClick;
            AutomationProperties.SetName(toggle, Strings.WriteErrorsLabel);
            failures.Children.Add(toggle);

            var toggleContent = new StackPanel { Orientation = Orientation.Horizontal };
            toggle.Content = toggleContent;

            var toggleLabel = new TextBlock();
            toggleLabel.Classes.Add("wizard-collapsible-label");
            // The failure count is formatted with the localized WriteErrorsCountFormat string, so
            // the label text follows both the current language and the count.
            toggleLabel.Bind(TextBlock.TextProperty, new Binding("RunResult.Failures.Count") { StringFormat = Strings.WriteErrorsCountFormat });
            toggleContent.Children.Add(toggleLabel);

            // Neither the chevron icon nor the visibility of the content below is bound. Both are
            // registered by name in the shared scope, and they start as ChevronRight and visible.
            var chevron = new FluentIcon { Name = "ResultFailsChevron" };
            chevron.Classes.Add("wizard-collapsible-chevron");
            chevron.Classes.Add("icon-12");
            nameScope.Register("ResultFailsChevron", chevron);
            chevron.Icon = AppIcon.ChevronRight;
            toggleContent.Children.Add(chevron);

            var failuresContent = new Border { Name = "ResultFailsContent" };
            failuresContent.Classes.Add("wizard-collapsible-content");
            nameScope.Register("ResultFailsContent", failuresContent);
            failuresContent.IsVisible = true;
            failures.Children.Add(failuresContent);

            var failureList = new ItemsControl();
            failureList.Bind(ItemsControl.ItemsSourceProperty, new Binding("RunResult.Failures"));
            // Each failure is shown through the "." path, so the TextBlock's text is the
            // ContactRowFailure object itself converted to a string.
            failureList.ItemTemplate = new FuncDataTemplate<ContactRowFailure>((_, _) =>
            {
                var failureText = new TextBlock();
                failureText.Bind(TextBlock.TextProperty, new Binding("."));
                return failureText;
            });
            failuresContent.Child = failureList;

            var note = new TextBlock { Text = Strings.ExcelNotModifiedResultNote };
            note.Classes.Add("wizard-result-note");
            page.Children.Add(note);

            return page;
        }

        /// <summary>
        /// Appends a two-column row to group, with the fixed label in the star column and the value
        /// in the auto column at the right. The value's Text is bound to valuePath, which is
        /// resolved against the inherited DataContext and may be nested, such as RunResult.Skipped.
        /// Only the value TextBlock is returned, so callers can add classes or further bindings to
        /// the value but not to the label.
        /// </summary>
        private static TextBlock AddKeyValueRow(Panel group, string label, string valuePath)
        {
            var row = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
            row.Classes.Add("kv");
            group.Children.Add(row);

            var labelText = new TextBlock { Text = label };
            Grid.SetColumn(labelText, 0);
            labelText.Classes.Add("kv-label");
            row.Children.Add(labelText);

            var valueText = new TextBlock();
            Grid.SetColumn(valueText, 1);
            valueText.Classes.Add("kv-value");
            valueText.Bind(TextBlock.TextProperty, new Binding(valuePath));
            row.Children.Add(valueText);

            return valueText;
        }
    }
}
