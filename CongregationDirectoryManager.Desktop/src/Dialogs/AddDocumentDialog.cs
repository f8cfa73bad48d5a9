/*
 * Builds the add-document dialog as an overlay on the owner window and returns a task that
 * completes with the new documents, or with null on cancel. ShowAsync assembles one scrollable
 * form whose controls bind by property name to the AddDocumentViewModel, given to them as data
 * context. The drop zone and the "Choose files" command feed file paths into the view model. The
 * file list and the tag, people and facility editors render its collections through item templates
 * whose items carry their own remove commands. Confirm passes viewModel.BuildResult() to the
 * completion source and Cancel passes null; the first of these to fire decides the result.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Holds no state; each ShowAsync call builds a fresh control tree, so nothing carries over between
/// dialogs except what lives in the view model passed in.
/// </summary>
internal static class AddDocumentDialog
{
    /// <summary>
    /// Builds the dialog parts inside the callback given to ShowOverlayAsync, which supplies the
    /// completion source that the footer buttons complete.
    /// </summary>
    public static Task<IReadOnlyList<NewDocument>?> ShowAsync(
        Window owner,
        AddDocumentViewModel viewModel)
    {
        // The result lands in the completion source so the caller awaits
        // either way.
        return WindowDialogService.ShowOverlayAsync<IReadOnlyList<NewDocument>?>(owner, null, tcs =>
        {
            // Every binding below that names an AddDocumentViewModel property resolves through
            // this DataContext, which Avalonia passes down to all child controls of this stack.
            var view = new StackPanel { Spacing = 8 };
            view.DataContext = viewModel;

            // Banners stack in this order above the drop zone, and each one is visible only while
            // the named boolean property is true. Each line of text is either a fixed string or a
            // bound property.
            view.Children.Add(Banner(
                "banner-inactive",
                nameof(AddDocumentViewModel.ShowOcrUnavailableBanner),
                titleStatic: Strings.DocumentAddOcrUnavailableTitle,
                subStatic: Strings.DocumentAddOcrUnavailableSub));

            // Fixed title, but the sub line is bound, so the view model supplies the wording about
            // which files are duplicates.
            view.Children.Add(Banner(
                "banner-info",
                nameof(AddDocumentViewModel.HasDuplicate),
                titleStatic: Strings.DocumentAddDuplicateTitle,
                subPath: nameof(AddDocumentViewModel.DuplicateBannerText)));

            // The reverse of the duplicate banner: the bound title comes from the view model and
            // the sub line is fixed.
            view.Children.Add(Banner(
                "banner-info",
                nameof(AddDocumentViewModel.HasUnsupported),
                titlePath: nameof(AddDocumentViewModel.UnsupportedBannerTitle),
                subStatic: Strings.DocumentAddUnsupportedSub));

            view.Children.Add(BuildDropZone(viewModel));
            view.Children.Add(BuildFileList());
            view.Children.Add(BuildKeepOriginalRow(viewModel));
            view.Children.Add(BuildForceOcrRow());
            view.Children.Add(BuildTagEditor(viewModel));
            view.Children.Add(BuildPeopleEditor(viewModel));
            view.Children.Add(BuildFacilityEditor(viewModel));
            view.Children.Add(BuildDate());

            // Notes are written straight into the view model through a two-way binding, so
            // BuildResult sees the current text without any copy step here.
            var notes = DialogFormParts.MakeInput(Strings.DocumentAddNotesPlaceholder);
            notes[!TextBox.TextProperty] = new Binding(nameof(AddDocumentViewModel.Notes))
            {
                Mode = BindingMode.TwoWay,
            };
            view.Children.Add(DialogFormParts.Field(Strings.DocumentAddNotesLabel, notes));

            // Long file lists scroll inside the dialog; the header and the
            // Add/Cancel footer stay put.
            var scroller = new ScrollViewer
            {
                Content = view,
                MaxHeight = 520,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            };

            // Confirm and the title sit outside the scroller's stack, so they don't inherit its
            // DataContext and each is given the view model directly.
            var confirm = WindowDialogService.PrimaryButton(Strings.DocumentAddConfirm);
            confirm.DataContext = viewModel;
            // The bound ConfirmLabel takes over from the initial caption, so the view model can
            // change the button text as files are added. CanAdd keeps the button disabled until
            // adding makes sense.
            confirm[!ContentControl.ContentProperty] = new Binding(nameof(AddDocumentViewModel.ConfirmLabel));
            confirm[!InputElement.IsEnabledProperty] = new Binding(nameof(AddDocumentViewModel.CanAdd));
            // BuildResult runs at click time, so the result reflects whatever the form holds at
            // that moment. TrySetResult returns false instead of throwing if the source is already
            // completed, so a second click is harmless.
            confirm.Click += (_, _) => tcs.TrySetResult(viewModel.BuildResult());

            var cancel = WindowDialogService.SecondaryButton(Strings.Cancel);
            // Null, not an empty list, tells the caller that the dialog was cancelled.
            cancel.Click += (_, _) => tcs.TrySetResult(null);

            var dialogTitle = new TextBlock() { Classes = { "dialog-title" } };
            dialogTitle.DataContext = viewModel;
            dialogTitle[!TextBlock.TextProperty] = new Binding(nameof(AddDocumentViewModel.DialogTitle));

            // Fixed width, so long titles and banner text wrap instead of widening the dialog.
            var surface = new Border { Classes = { "dialog-surface", "doc-dialog" }, Width = 580 };
            var layout = new StackPanel { Spacing = 16 };
            layout.Children.Add(dialogTitle);
            layout.Children.Add(scroller);
            layout.Children.Add(WindowDialogService.FooterBand(
                WindowDialogService.TwoButtonFooter(confirm, cancel)));
            surface.Child = layout;

            // Only the surface is handed back; placing and removing the overlay is left to
            // ShowOverlayAsync.
            return new WindowDialogService.DialogParts(surface);
        });
    }

    /// <summary>
    /// Returns a bordered drop target that highlights itself while files hover over it and passes
    /// the local paths of dropped files to AddPathsAsync.
    /// </summary>
    private static Border BuildDropZone(AddDocumentViewModel viewModel)
    {
        // "Choose files" lives on the drag-to-select surface itself, not in
        // the list header — the header can scroll out of reach on a long
        // file list, the drop surface never does.
        var chooseFiles = new Button() { Classes = { "sm" } };
        chooseFiles.Content = new StackPanel
        {
            Classes = { "icon-label" },
            Children =
            {
                new FluentIcon { Icon = AppIcon.ArrowUpload },
                new TextBlock { Text = Strings.DocumentAddChooseFiles },
            },
        };
        chooseFiles[!Button.CommandProperty] = new Binding(nameof(AddDocumentViewModel.AddFilesCommand));

        var body = new StackPanel { Spacing = 6, HorizontalAlignment = HorizontalAlignment.Center };
        body.Children.Add(new FluentIcon
        {
            Icon = AppIcon.Upload,
            Classes = { "doc-drop-glyph", "icon-muted" },
        });
        body.Children.Add(new TextBlock
        {
            Text = Strings.DocumentAddDropHint,
            HorizontalAlignment = HorizontalAlignment.Center,
        });
        body.Children.Add(chooseFiles);
        body.Children.Add(new TextBlock
        {
            Classes = { "cd-field-hint" },
            Text = Strings.DocumentAddEachFileHint,
            TextWrapping = TextWrapping.Wrap,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = TextAlignment.Center,
        });

        // A transparent background, rather than none, lets empty areas of the border take part in
        // hit testing, so drops register anywhere inside the zone and not just over its text.
        var zone = new Border
        {
            Classes = { "doc-dropzone" },
            Background = Brushes.Transparent,
            Child = body,
        };

        // Without AllowDrop the zone raises no drag events at all, and none of the handlers below
        // would run.
        DragDrop.SetAllowDrop(zone, true);
        zone.AddHandler(
            DragDrop.DragOverEvent,
            (_, e) =>
            {
                // Only drags carrying files are accepted. The Copy effect tells the source that
                // the data is read, not moved, and the is-over class drives the hover highlight.
                var accept = e.DataTransfer.Formats.Contains(DataFormat.File);
                e.DragEffects = accept ? DragDropEffects.Copy : DragDropEffects.None;
                zone.Classes.Set("is-over", accept);
                e.Handled = true;
            },
            RoutingStrategies.Direct | RoutingStrategies.Bubble,
            handledEventsToo: false);

        // Clears the highlight when the pointer leaves without dropping; otherwise is-over would
        // stay set.
        zone.AddHandler(
            DragDrop.DragLeaveEvent,
            (_, _) => zone.Classes.Set("is-over", false),
            RoutingStrategies.Direct | RoutingStrategies.Bubble,
            handledEventsToo: false);

        // The async lambda returns to the event system at its first await. Because of this,
        // everything that has to affect routing, such as Handled, happens before the await.
        zone.AddHandler(
            DragDrop.DropEvent,
            async (_, e) =>
            {
                // The highlight is cleared before any early return, so a rejected or empty drop
                // also removes it.
                zone.Classes.Set("is-over", false);
                if (!e.DataTransfer.Formats.Contains(DataFormat.File))
                {
                    return;
                }

                e.Handled = true;
                // TryGetFiles can return null when the data can't be read as files; the drop is
                // then already marked handled and is simply ignored.
                var files = e.DataTransfer.TryGetFiles();
                if (files is null)
                {
                    return;
                }

                // Items without a local file-system path give null or empty and are dropped. For
                // example, three dropped items where one has no local path give a list of two
                // paths.
                var paths = files
                    .Select(static f => f.TryGetLocalPath())
                    .Where(static p => !string.IsNullOrEmpty(p))
                    .Select(static p => p!)
                    .ToList();

                // Skips the view model call when nothing usable was dropped, so AddPathsAsync
                // never receives an empty list from here.
                if (paths.Count > 0)
                {
                    await viewModel.AddPathsAsync(paths);
                }
            },
            RoutingStrategies.Direct | RoutingStrategies.Bubble,
            handledEventsToo: false);

        return zone;
    }

    /// <summary>
    /// Binds to the view model's Files collection. Each row is built by the template with an
    /// AddDocumentFileViewModel as its own data context, so row bindings name that type's
    /// properties, not the dialog's.
    /// </summary>
    private static ItemsControl BuildFileList()
    {
        var list = new ItemsControl { Classes = { "doc-file-list" } };
        list[!ItemsControl.ItemsSourceProperty] = new Binding(nameof(AddDocumentViewModel.Files));
        list.ItemTemplate = new FuncDataTemplate<AddDocumentFileViewModel>((_, _) =>
        {
            var icon = new FluentIcon { Classes = { "doc-file-icon" } };
            icon[!FluentIcon.IconProperty] = new Binding(nameof(AddDocumentFileViewModel.KindIcon));

            var titleBox = new TextBox
            {
                Classes = { "cd-input", "doc-file-title" },
                Watermark = Strings.DocumentAddTitlePlaceholder,
                VerticalAlignment = VerticalAlignment.Center,
            };
            titleBox[!TextBox.TextProperty] = new Binding(nameof(AddDocumentFileViewModel.Title))
            {
                Mode = BindingMode.TwoWay,
            };
            // Rows for unsupported files stay in the list but their title can't be edited.
            titleBox[!InputElement.IsEnabledProperty] = new Binding(nameof(AddDocumentFileViewModel.IsSupported));

            var size = new TextBlock
            {
                Classes = { "doc-file-size" },
                VerticalAlignment = VerticalAlignment.Center,
            };
            size[!TextBlock.TextProperty] = new Binding(nameof(AddDocumentFileViewModel.SizeText));

            var remove = new Button
            {
                Classes = { "doc-file-remove" },
                Content = new FluentIcon { Icon = AppIcon.Close },
                VerticalAlignment = VerticalAlignment.Center,
            };
            ToolTip.SetTip(remove, Strings.DocumentAddRemoveFile);
            // The remove command belongs to the row's own view model, so each row removes itself
            // without the dialog tracking indexes.
            remove[!Button.CommandProperty] = new Binding(nameof(AddDocumentFileViewModel.RemoveCommand));

            // The icon, size and remove button size to their content, and the title box takes the
            // remaining width.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto"),
                ColumnSpacing = 8,
            };
            Grid.SetColumn(icon, 0);
            Grid.SetColumn(titleBox, 1);
            Grid.SetColumn(size, 2);
            Grid.SetColumn(remove, 3);
            grid.Children.Add(icon);
            grid.Children.Add(titleBox);
            grid.Children.Add(size);
            grid.Children.Add(remove);

            return new Border { Classes = { "doc-file-row" }, Child = grid };
        });
        return list;
    }

    /// <summary>
    /// Builds the keep-original toggle row. The checkbox is bound two-way, and the row's is-off
    /// style class follows KeepOriginal through a PropertyChanged handler, because a class can't be
    /// set with a plain property binding here.
    /// </summary>
    private static Border BuildKeepOriginalRow(AddDocumentViewModel viewModel)
    {
        var toggle = new CheckBox { VerticalAlignment = VerticalAlignment.Top };
        toggle[!ToggleButton.IsCheckedProperty] = new Binding(nameof(AddDocumentViewModel.KeepOriginal))
        {
            Mode = BindingMode.TwoWay,
        };

        var sub = new TextBlock { Classes = { "doc-toggle-sub" }, TextWrapping = TextWrapping.Wrap };
        sub[!TextBlock.TextProperty] = new Binding(nameof(AddDocumentViewModel.KeepOriginalSubText));

        var text = new StackPanel { Spacing = 2 };
        text.Children.Add(new TextBlock { Classes = { "doc-toggle-title" }, Text = Strings.DocumentAddKeepOriginalTitle });
        text.Children.Add(sub);

        var row = new Border { Classes = { "doc-toggle-row" }, Child = Row(toggle, text) };
        // Sets the class when KeepOriginal is false and clears it when true.
        void Apply() => row.Classes.Set("is-off", !viewModel.KeepOriginal);
        viewModel.PropertyChanged += (_, e) =>
        {
            // A null PropertyName signals that all properties changed, so it also triggers a
            // refresh.
            if (e.PropertyName is null or nameof(AddDocumentViewModel.KeepOriginal))
            {
                Apply();
            }
        };
        // Called once at build time so the row starts in the right state before any change event
        // fires.
        Apply();

        return row;
    }

    /// <summary>
    /// Builds the force-OCR toggle; unlike the keep-original row, its text is fixed and the whole
    /// row is shown only while ShowForceOcr is true.
    /// </summary>
    private static Control BuildForceOcrRow()
    {
        var toggle = new CheckBox { VerticalAlignment = VerticalAlignment.Top };
        toggle[!ToggleButton.IsCheckedProperty] = new Binding(nameof(AddDocumentViewModel.ForceOcr))
        {
            Mode = BindingMode.TwoWay,
        };

        var text = new StackPanel { Spacing = 2 };
        text.Children.Add(new TextBlock { Classes = { "doc-toggle-title" }, Text = Strings.DocumentAddForceOcrTitle });
        text.Children.Add(new TextBlock
        {
            Classes = { "doc-toggle-sub" },
            Text = Strings.DocumentAddForceOcrSub,
            TextWrapping = TextWrapping.Wrap,
        });

        var row = new Border { Classes = { "doc-toggle-row" }, Child = Row(toggle, text) };
        row[!Visual.IsVisibleProperty] = new Binding(nameof(AddDocumentViewModel.ShowForceOcr));
        return row;
    }

    /// <summary>
    /// Tags as removable per-tag colored chips with an inline add box.
    /// Suggestions come from the view model's tag suggestions.
    /// </summary>
    private static Control BuildTagEditor(AddDocumentViewModel viewModel)
    {
        // Chips are laid out in a wrap panel, so many tags flow onto more lines instead of growing
        // sideways.
        var chips = new ItemsControl();
        chips[!ItemsControl.ItemsSourceProperty] = new Binding(nameof(AddDocumentViewModel.Tags));
        chips.ItemTemplate = TagChipTemplate();
        chips.ItemsPanel = new FuncTemplate<Panel>(static () =>
            new WrapPanel { Orientation = Orientation.Horizontal });

        // A prefix length of 0 lets suggestions open before anything is typed, and ContainsOrdinal
        // matches the typed text anywhere in a suggestion, case-sensitively.
        var tagInput = new AutoCompleteBox
        {
            Classes = { "cd-input", "doc-tag-input" },
            Watermark = Strings.DocumentTagAddPlaceholder,
            MinimumPrefixLength = 0,
            FilterMode = AutoCompleteFilterMode.ContainsOrdinal,
        };
        tagInput[!AutoCompleteBox.ItemsSourceProperty] = new Binding(nameof(AddDocumentViewModel.TagSuggestions));
        tagInput[!AutoCompleteBox.TextProperty] = new Binding(nameof(AddDocumentViewModel.NewTagText))
        {
            Mode = BindingMode.TwoWay,
        };
        // Enter adds the typed tag through the same command as the + button. Handled stops the key
        // from travelling further up to the dialog's own controls.
        tagInput.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Enter)
            {
                viewModel.AddTagCommand.Execute(null);
                e.Handled = true;
            }
        };

        var addTag = new Button { Classes = { "link" }, Content = new FluentIcon { Icon = AppIcon.Add }, VerticalAlignment = VerticalAlignment.Center };
        ToolTip.SetTip(addTag, Strings.DocumentTagAddTooltip);
        addTag[!Button.CommandProperty] = new Binding(nameof(AddDocumentViewModel.AddTagCommand));

        var row = new WrapPanel { Orientation = Orientation.Horizontal };
        row.Children.Add(chips);
        row.Children.Add(tagInput);
        row.Children.Add(addTag);

        var field = new StackPanel { Spacing = 4 };
        field.Children.Add(row);
        field.Children.Add(new TextBlock
        {
            Classes = { "cd-field-hint" },
            Text = Strings.DocumentAddTagsHint,
            TextWrapping = TextWrapping.Wrap,
        });

        return DialogFormParts.Field(Strings.DocumentAddTagsLabel, field);
    }

    /// <summary>
    /// People as one removable chip per person plus a picker box. Enter
    /// (inside the box) and the + button both add.
    /// </summary>
    private static Control BuildPeopleEditor(AddDocumentViewModel viewModel)
    {
        // Same layout as the tag editor, but chips use the person template, and the picker binds
        // both the selected item and the raw text so the view model sees either a picked person or
        // typed input.
        var chips = new ItemsControl();
        chips[!ItemsControl.ItemsSourceProperty] = new Binding(nameof(AddDocumentViewModel.People));
        chips.ItemTemplate = PersonChipTemplate();
        chips.ItemsPanel = new FuncTemplate<Panel>(static () =>
            new WrapPanel { Orientation = Orientation.Horizontal });

        var picker = new PersonPickerBox
        {
            Classes = { "cd-input", "doc-person-input" },
            Watermark = Strings.DocumentPersonAddPlaceholder,
        };
        picker[!AutoCompleteBox.ItemsSourceProperty] = new Binding(nameof(AddDocumentViewModel.PersonSuggestions));
        picker[!PersonPickerBox.SelectedItemProperty] = new Binding(nameof(AddDocumentViewModel.NewPerson))
        {
            Mode = BindingMode.TwoWay,
        };
        picker[!PersonPickerBox.TextProperty] = new Binding(nameof(AddDocumentViewModel.NewPersonText))
        {
            Mode = BindingMode.TwoWay,
        };
        // Enter runs AddSelectedPersonCommand with a null parameter, the same action as the +
        // button below.
        picker.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Enter)
            {
                viewModel.AddSelectedPersonCommand.Execute(null);
                e.Handled = true;
            }
        };

        var addPerson = new Button { Classes = { "link" }, Content = new FluentIcon { Icon = AppIcon.Add }, VerticalAlignment = VerticalAlignment.Center };
        ToolTip.SetTip(addPerson, Strings.OutsidersAddPerson);
        addPerson[!Button.CommandProperty] = new Binding(nameof(AddDocumentViewModel.AddSelectedPersonCommand));

        var row = new WrapPanel { Orientation = Orientation.Horizontal };
        row.Children.Add(chips);
        row.Children.Add(picker);
        row.Children.Add(addPerson);

        var field = new StackPanel { Spacing = 4 };
        field.Children.Add(row);
        field.Children.Add(new TextBlock
        {
            Classes = { "cd-field-hint" },
            Text = Strings.DocumentAddPeopleHint,
            TextWrapping = TextWrapping.Wrap,
        });

        return DialogFormParts.Field(Strings.DocumentAddPeopleLabel, field);
    }

    /// <summary>
    /// "Facility": one chip per selected facility plus a picker of the
    /// available options. Hidden unless the view model shows facilities.
    /// </summary>
    private static Control BuildFacilityEditor(AddDocumentViewModel viewModel)
    {
        // Facility chips reuse the person chip template, so the items in Facilities must be
        // DocumentPersonChipViewModel; their IsFacility flag switches the icon to a building.
        var chips = new ItemsControl();
        chips[!ItemsControl.ItemsSourceProperty] = new Binding(nameof(AddDocumentViewModel.Facilities));
        chips.ItemTemplate = PersonChipTemplate();
        chips.ItemsPanel = new FuncTemplate<Panel>(static () =>
            new WrapPanel { Orientation = Orientation.Horizontal });

        // Each option shows its DisplayName; the null check covers a template call without an
        // item.
        var picker = new ComboBox
        {
            Classes = { "doc-facility-picker" },
            PlaceholderText = Strings.DocumentFacilityPickerPlaceholder,
            ItemTemplate = new FuncDataTemplate<LinkTargetOption>(
                static (option, _) => new TextBlock { Text = option?.DisplayName }),
        };
        picker[!ItemsControl.ItemsSourceProperty] = new Binding(nameof(AddDocumentViewModel.FacilityOptions));
        // Picking an option writes it to NewFacility; what then becomes a chip is decided by the
        // view model.
        picker[!SelectingItemsControl.SelectedItemProperty] = new Binding(nameof(AddDocumentViewModel.NewFacility))
        {
            Mode = BindingMode.TwoWay,
        };

        var row = new WrapPanel { Orientation = Orientation.Horizontal };
        row.Children.Add(chips);
        row.Children.Add(picker);
        var field = DialogFormParts.Field(Strings.DocumentFacilityLabel, row);
        // Visibility is set on the whole field, so the label hides together with the chips and the
        // picker.
        field[!Visual.IsVisibleProperty] = new Binding(nameof(AddDocumentViewModel.ShowFacilities));
        return field;
    }

    private static Control BuildDate()
    {
        // The custom format shows a two-digit day and month and a four-digit year, separated by
        // dots.
        var picker = new CalendarDatePicker
        {
            SelectedDateFormat = CalendarDatePickerFormat.Custom,
            CustomDateFormatString = "dd.MM.yyyy",
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        // Bound two-way, so clearing the picker writes back no date.
        picker[!CalendarDatePicker.SelectedDateProperty] = new Binding(nameof(AddDocumentViewModel.DocumentDate))
        {
            Mode = BindingMode.TwoWay,
        };
        return DialogFormParts.Field(Strings.DocumentAddDateLabel, picker);
    }

    /// <summary>
    /// Chip template shared by the people and facility editors, built per item with a
    /// DocumentPersonChipViewModel as data context.
    /// </summary>
    private static IDataTemplate PersonChipTemplate()
    {
        return new FuncDataTemplate<DocumentPersonChipViewModel>((_, _) =>
        {
            var icon = new FluentIcon { Icon = AppIcon.Contact, Classes = { "icon-12" } };
            // The Contact icon set above applies only until the binding resolves; after that the
            // converter picks Building when IsFacility is true and Contact otherwise.
            icon[!FluentIcon.IconProperty] = new Binding(
                nameof(DocumentPersonChipViewModel.IsFacility))
            {
                Converter = new FuncValueConverter<bool, AppIcon>(
                    static f => f ? AppIcon.Building : AppIcon.Contact)
            };

            var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            name[!TextBlock.TextProperty] = new Binding(nameof(DocumentPersonChipViewModel.DisplayName));

            var remove = new Button
            {
                Classes = { "doc-person-x" },
                Content = new FluentIcon { Icon = AppIcon.Close, Classes = { "icon-12" } },
                [ToolTip.TipProperty] = Strings.DocumentPersonRemoveTooltip,
            };
            remove[!Button.CommandProperty] = new Binding(nameof(DocumentPersonChipViewModel.RemoveCommand));

            var chip = new Border
            {
                Classes = { "doc-person" },
                Child = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 4,
                    Children = { icon, name, remove },
                },
            };
            chip[!ToolTip.TipProperty] = new Binding(nameof(DocumentPersonChipViewModel.Tooltip));
            // Each bound boolean adds its style class while true and removes it while false, so
            // the styles can mark outsiders, missing people and facilities differently.
            chip.BindClass("is-outsider", new Binding(nameof(DocumentPersonChipViewModel.IsOutsider)), chip);
            chip.BindClass("is-missing", new Binding(nameof(DocumentPersonChipViewModel.IsMissing)), chip);
            chip.BindClass("is-facility", new Binding(nameof(DocumentPersonChipViewModel.IsFacility)), chip);
            return chip;
        });
    }

    /// <summary>
    /// Chip template for the tag editor; each chip shows a colored dot, the tag name and its own
    /// remove button.
    /// </summary>
    private static IDataTemplate TagChipTemplate()
    {
        return new FuncDataTemplate<DocumentTagChipViewModel>((_, _) =>
        {
            var dot = new Ellipse { Classes = { "doc-tag-dot" } };
            // Binds Color by a plain string, not nameof, and converts the tag's color value into a
            // brush for the dot.
            dot[!Shape.FillProperty] = new Binding("Color") { Converter = TagColorToBrushConverter.Instance };

            var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            name[!TextBlock.TextProperty] = new Binding(nameof(DocumentTagChipViewModel.Name));

            var remove = new Button
            {
                Classes = { "doc-tag-x" },
                Content = new FluentIcon { Icon = AppIcon.Close, Classes = { "icon-12" } },
            };
            remove[!Button.CommandProperty] = new Binding(nameof(DocumentTagChipViewModel.RemoveCommand));

            return new Border
            {
                Classes = { "doc-tag" },
                Child = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 4,
                    Children = { dot, name, remove },
                },
            };
        });
    }

    /// <summary>
    /// An accent banner that shows only while <paramref name="isVisiblePath"/>
    /// is true. Text is either static or sourced from a bound property
    /// (<paramref name="titlePath"/> / <paramref name="subPath"/>) — never
    /// concatenated client-side, so the dialog stays localization-ready.
    /// </summary>
    private static Border Banner(
        string cls,
        string isVisiblePath,
        string? titleStatic = null,
        string? titlePath = null,
        string? subStatic = null,
        string? subPath = null)
    {
        // If a path is given it wins and any static text is ignored; if neither is given the text
        // stays null and the line shows empty.
        var title = new TextBlock { Classes = { "banner-title" }, TextWrapping = TextWrapping.Wrap };
        if (titlePath is not null)
        {
            title[!TextBlock.TextProperty] = new Binding(titlePath);
        }
        else
        {
            title.Text = titleStatic;
        }

        var sub = new TextBlock { Classes = { "banner-sub" }, TextWrapping = TextWrapping.Wrap };
        if (subPath is not null)
        {
            sub[!TextBlock.TextProperty] = new Binding(subPath);
        }
        else
        {
            sub.Text = subStatic;
        }

        var content = new StackPanel
        {
            Classes = { "banner-text" },
            Spacing = 1,
            Children = { title, sub },
        };

        var banner = new Border
        {
            Classes = { cls },
            Child = content,
        };
        // The visibility binding resolves against the inherited view model, so the path must name
        // one of its boolean properties.
        banner[!Visual.IsVisibleProperty] = new Binding(isVisiblePath);
        return banner;
    }

    /// <summary>
    /// Two-column row used by the toggle rows: the left control sizes to fit and the right one
    /// fills the remaining width.
    /// </summary>
    private static Grid Row(Control left, Control right)
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 10,
        };
        Grid.SetColumn(left, 0);
        Grid.SetColumn(right, 1);
        grid.Children.Add(left);
        grid.Children.Add(right);
        return grid;
    }
}
