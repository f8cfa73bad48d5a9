/*
 * Builds the transferred-publishers page in code rather than markup: a page header, an empty-state
 * message, and a master/detail area with a searchable list on the left and the selected record's
 * summary and tabs on the right. InitializeComponent hands off to BuildLayout, which calls the
 * other Build methods to assemble the tree. Each bound value and command is named by a path string
 * resolved against the view's DataContext, or against the Documents object inside the documents
 * tab. The small static helpers set Grid or DockPanel attached properties and return the same
 * control, so placement can be written inside the object initializers.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Features.Documents.Views;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class TransferredPublishersView : UserControl
{
    /// <summary>
    /// Resource key under which BuildLayout registers the shared row template and InfoCard looks it
    /// up again; both sides must use this same key.
    /// </summary>
    private const string InfoRowTemplateKey = "TransferredInfoRowTemplate";

    /// <summary>
    /// All layout is built here, so constructing the view is enough to produce the full tree; there
    /// is no markup file to load.
    /// </summary>
    private void InitializeComponent() => BuildLayout();

    /// <summary>
    /// Builds the whole tree and assigns it to Content in one step at the end.
    /// </summary>
    private void BuildLayout()
    {
        // Registered before any card is built, because BuildTabs reaches InfoCard through
        // BuildPersonalTab, and InfoCard reads this resource while the tree is still being built.
        // Moving this line below the Content assignment would leave the personal-tab cards without
        // their row template.
        Resources.Add(InfoRowTemplateKey, CreateInfoRowTemplate());

        // Docked to the top of the outer DockPanel, so the Panel added after it fills the
        // remaining height.
        var header = DockedTop(new PageHeader
        {
            Title = Strings.TransferredPageTitle,
            [!PageHeader.DescriptionProperty] = new Binding("PageSubtitle")
        });

        // Shares a Panel with the content grid, so the two are stacked in the same space. The
        // "IsEmpty" and "!IsEmpty" bindings make sure only one of them is visible at a time.
        var emptyState = new StackPanel
        {
            Classes = { "out-empty" },
            [!Visual.IsVisibleProperty] = new Binding("IsEmpty"),
            Children =
            {
                new TextBlock { Text = Strings.TransferredEmptyTitle },
                new TextBlock { Classes = { "tr-empty-hint" }, Text = Strings.TransferredEmptyHint }
            }
        };

        // The master column is a fixed 320 wide and the detail column takes the rest. The "!"
        // prefix in the binding path negates the bound boolean.
        var content = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("320,*"),
            [!Visual.IsVisibleProperty] = new Binding("!IsEmpty"),
            Children =
            {
                InColumn(BuildMasterList(), 0),
                InColumn(BuildDetail(), 1)
            }
        };

        // The Panel is added after the header and is the last child, so it stretches to fill
        // everything below the header.
        Content = new DockPanel
        {
            Children =
            {
                header,
                new Panel { Children = { emptyState, content } }
            }
        };
    }

    /// <summary>
    /// Left column: a search box docked above the list of rows.
    /// </summary>
    private Control BuildMasterList()
    {
        // The TwoWay binding writes each edit back to SearchText, so the view model can filter
        // Rows as the user types.
        var searchBox = new TextBox
        {
            Classes = { "search" },
            Watermark = Strings.TransferredSearchPlaceholder,
            [!TextBox.TextProperty] = new Binding("SearchText") { Mode = BindingMode.TwoWay }
        };

        // TwoWay selection lets the view model both read and set SelectedRow. The detail area
        // depends on that selection through SelectedRow.* paths and HasSelection. The item
        // template ignores its data argument and builds a fresh row from BuildListRow for each
        // item; that row takes the item as its DataContext.
        var list = new ListBox
        {
            Classes = { "out-list" },
            [!ItemsControl.ItemsSourceProperty] = new Binding("Rows"),
            [!SelectingItemsControl.SelectedItemProperty] = new Binding("SelectedRow") { Mode = BindingMode.TwoWay },
            ItemTemplate = new FuncDataTemplate<TransferredPublisherRowViewModel>((_, _) => BuildListRow())
        };

        // The search border is docked at the top, and the list border fills the remaining height
        // because it is the last child.
        return new DockPanel
        {
            Children =
            {
                DockedTop(new Border { Classes = { "out-master-head" }, Child = searchBox }),
                new Border { Classes = { "out-master-list" }, Child = list }
            }
        };
    }

    /// <summary>
    /// Right column: a hint when nothing is selected, and otherwise the summary with the tabs below
    /// it. Both are stacked in one Panel and toggled by opposite HasSelection bindings.
    /// </summary>
    private Control BuildDetail()
    {
        var noSelectionHint = new TextBlock
        {
            Classes = { "out-detail-hint" },
            Text = Strings.TransferredNoSelection,
            [!Visual.IsVisibleProperty] = new Binding("!HasSelection")
        };

        // The summary is docked to the top of the selection DockPanel, so the tab control added
        // after it takes the remaining height.
        var summary = DockedTop(new Border
        {
            Classes = { "out-summary", "tr-summary" },
            Child = new StackPanel
            {
                Children =
                {
                    BuildSummaryHeader(),
                    BuildSummaryFields(),
                    BuildSummaryActions()
                }
            }
        });

        var selection = new DockPanel
        {
            [!Visual.IsVisibleProperty] = new Binding("HasSelection"),
            Children =
            {
                summary,
                BuildTabs()
            }
        };

        return new Panel { Children = { noSelectionHint, selection } };
    }

    /// <summary>
    /// Column layout Auto,*,Auto: the exit glyph keeps its natural width, the name stretches, and
    /// the edit button stays pinned at the right edge.
    /// </summary>
    private Control BuildSummaryHeader()
    {
        var editButton = new Button
        {
            Classes = { "icon-edit" },
            [!Button.CommandProperty] = new Binding("EditDetailsCommand"),
            Content = new FluentIcon { Icon = AppIcon.Edit }
        };
        // The button shows only an icon, so the same text serves as the hover tooltip and as the
        // accessible name read by screen readers.
        ToolTip.SetTip(editButton, Strings.TransferredEditTooltip);
        AutomationProperties.SetName(editButton, Strings.TransferredEditTooltip);

        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Children =
            {
                InColumn(new FluentIcon { Classes = { "tr-summary-glyph", "icon-20" }, Icon = AppIcon.ArrowExit }, 0),
                InColumn(new TextBlock
                {
                    Classes = { "out-summary-name" },
                    [!TextBlock.TextProperty] = new Binding("SelectedRow.DisplayName")
                }, 1),
                InColumn(editButton, 2)
            }
        };
    }

    /// <summary>
    /// Builds a 3-by-2 grid. Row 0 holds two locked values and the documents pills; row 1 holds
    /// destination, secretary and notes. These value paths bind to the view's DataContext directly,
    /// unlike the pills, which go through SelectedRow.
    /// </summary>
    private Control BuildSummaryFields()
    {
        var documentsField = new StackPanel
        {
            Classes = { "out-field" },
            Children =
            {
                new TextBlock { Classes = { "cd-field-label" }, Text = Strings.TransferredDocumentsLabel },
                new StackPanel
                {
                    Classes = { "out-list-pills" },
                    Children =
                    {
                        new Border
                        {
                            // Each pill has its own visibility binding, so the "to send" and
                            // "sent" states are shown or hidden independently according to the
                            // selected row's IsToSend and IsSent flags.
                            Classes = { "status-badge", "out-pill", "s-avg" },
                            [!Visual.IsVisibleProperty] = new Binding("SelectedRow.IsToSend"),
                            Child = new StackPanel
                            {
                                Classes = { "tr-pill" },
                                Children =
                                {
                                    new FluentIcon { Classes = { "icon-12" }, Icon = AppIcon.DocumentPdf },
                                    new TextBlock { Text = Strings.TransferredPillToSend }
                                }
                            }
                        },
                        new Border
                        {
                            Classes = { "status-badge", "out-pill", "s-good" },
                            [!Visual.IsVisibleProperty] = new Binding("SelectedRow.IsSent"),
                            Child = new StackPanel
                            {
                                Classes = { "tr-pill" },
                                Children =
                                {
                                    new FluentIcon { Classes = { "icon-12" }, Icon = AppIcon.Send },
                                    new TextBlock { [!TextBlock.TextProperty] = new Binding("SelectedRow.SentText") }
                                }
                            }
                        }
                    }
                }
            }
        };

        return new Grid
        {
            Classes = { "tr-fields" },
            ColumnDefinitions = new ColumnDefinitions("*,*,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            Children =
            {
                InCell(LockedField(Strings.TransferDateLabel, "TransferDateText"), 0, 0),
                InCell(LockedField(Strings.TransferLastMonthLabel, "LastMonthText"), 0, 1),
                InCell(documentsField, 0, 2),
                InCell(ValueField(Strings.TransferDestinationLabel, "DestinationText"), 1, 0),
                InCell(ValueField(Strings.TransferSecretaryLabel, "SecretaryText"), 1, 1),
                InCell(ValueField(Strings.TransferNotesLabel, "NotesText"), 1, 2)
            }
        };
    }

    /// <summary>
    /// Row of actions. General actions wrap in the star column; undo and delete sit in the Auto
    /// column on the right.
    /// </summary>
    private Control BuildSummaryActions()
    {
        // This button has no Command; clicking it opens the flyout, which lists one entry per
        // ExportYears item, each built by BuildMenuItem. It is disabled while HasCards is false,
        // so the flyout cannot be opened when there are no cards.
        var exportButton = new Button
        {
            [!InputElement.IsEnabledProperty] = new Binding("HasCards"),
            Flyout = new Flyout
            {
                Placement = PlacementMode.BottomEdgeAlignedLeft,
                Content = new ItemsControl
                {
                    [!ItemsControl.ItemsSourceProperty] = new Binding("ExportYears"),
                    ItemTemplate = new FuncDataTemplate<TransferredExportYear>((_, _) => BuildMenuItem())
                }
            },
            Content = new StackPanel
            {
                Classes = { "icon-label" },
                Children =
                {
                    new FluentIcon { Icon = AppIcon.DocumentPdf },
                    new TextBlock { Text = Strings.TransferredExportS21 },
                    new FluentIcon { Classes = { "icon-12" }, Icon = AppIcon.ChevronDown }
                }
            }
        };

        // A WrapPanel inside a star-width column lets these buttons move onto a new line when the
        // detail area is narrow, instead of overlapping the end actions.
        var mainActions = new WrapPanel
        {
            Children =
            {
                new Button
                {
                    // The dotted path reaches the command on the nested Documents object. The
                    // documents tab uses the same command, but there it is reached through its own
                    // Documents DataContext.
                    [!Button.CommandProperty] = new Binding("Documents.AddDocumentCommand"),
                    Content = IconLabel(AppIcon.DocumentAdd, Strings.TransferredAddDocument)
                },
                exportButton,
                new Button
                {
                    [!Button.CommandProperty] = new Binding("ReturnCommand"),
                    Content = IconLabel(AppIcon.ArrowReturn, Strings.TransferredReturn)
                }
            }
        };

        // Kept apart from the main actions so the undo and delete buttons stay grouped at the far
        // right.
        var endActions = new StackPanel
        {
            Classes = { "tr-actions-end" },
            Children =
            {
                new Button
                {
                    // Undo and permanent delete are separate commands. The "danger" class only
                    // affects styling; any confirmation happens wherever the command is handled.
                    [!Button.CommandProperty] = new Binding("UndoCommand"),
                    Content = IconLabel(AppIcon.ArrowUndo, Strings.TransferredUndo)
                },
                new Button
                {
                    Classes = { "danger" },
                    [!Button.CommandProperty] = new Binding("DeletePermanentlyCommand"),
                    Content = IconLabel(AppIcon.Delete, Strings.TransferredDelete)
                }
            }
        };

        return new Grid
        {
            Classes = { "tr-actions" },
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Children =
            {
                InColumn(mainActions, 0),
                InColumn(endActions, 1)
            }
        };
    }

    /// <summary>
    /// SelectedTabIndex is bound TwoWay, so the view model can switch tabs and also sees which tab
    /// the user picked.
    /// </summary>
    private Control BuildTabs()
    {
        var tabs = new TabControl
        {
            [!SelectingItemsControl.SelectedIndexProperty] = new Binding("SelectedTabIndex") { Mode = BindingMode.TwoWay }
        };

        // The order of the Items.Add calls fixes the indexes: 0 is reports, 1 is personal data and
        // 2 is documents. Reordering these calls changes what each SelectedTabIndex value means.
        tabs.Items.Add(new TabItem { Header = Strings.TransferredTabReports, Content = BuildReportsTab() });
        tabs.Items.Add(new TabItem { Header = Strings.TransferredTabPersonal, Content = BuildPersonalTab() });
        // The header is bound rather than fixed text, so the documents tab label can change with
        // the Documents object, for example to include a count.
        tabs.Items.Add(new TabItem
        {
            [!HeaderedContentControl.HeaderProperty] = new Binding("Documents.TabHeader"),
            Content = BuildDocumentsTab()
        });

        return tabs;
    }

    /// <summary>
    /// Built as a DockPanel. Either the no-cards hint or the year row is docked at the top,
    /// depending on HasCards, and the month table fills the rest.
    /// </summary>
    private Control BuildReportsTab()
    {
        var noCardsHint = DockedTop(new TextBlock
        {
            Classes = { "out-detail-hint" },
            Text = Strings.TransferredNoCards,
            [!Visual.IsVisibleProperty] = new Binding("!HasCards")
        });

        // Column layout Auto,Auto,*: label, year picker, then a hint text that takes the remaining
        // width. Choosing a year writes SelectedYear back through the TwoWay binding.
        var yearRow = DockedTop(new Grid
        {
            Classes = { "tr-year-row" },
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*"),
            [!Visual.IsVisibleProperty] = new Binding("HasCards"),
            Children =
            {
                InColumn(new TextBlock { Classes = { "tr-year-label" }, Text = Strings.TransferredYearLabel }, 0),
                InColumn(new ComboBox
                {
                    [!ItemsControl.ItemsSourceProperty] = new Binding("Years"),
                    [!SelectingItemsControl.SelectedItemProperty] = new Binding("SelectedYear") { Mode = BindingMode.TwoWay }
                }, 1),
                InColumn(new TextBlock
                {
                    Classes = { "tr-year-hint" },
                    [!TextBlock.TextProperty] = new Binding("ReadOnlyHint")
                }, 2)
            }
        });

        // The column widths here are 200, 90, 70, 60, 80 and then the rest. Each month row needs
        // the same widths so that every heading sits over its values.
        var monthHead = DockedTop(new Grid
        {
            Classes = { "tr-month-head" },
            ColumnDefinitions = new ColumnDefinitions("200,90,70,60,80,*"),
            Children =
            {
                InColumn(new TextBlock { Text = Strings.MeetingColumnMonth }, 0),
                InColumn(new TextBlock { Classes = { "tr-center" }, Text = Strings.ColumnService }, 1),
                InColumn(new TextBlock { Classes = { "tr-center" }, Text = Strings.ColumnCourses }, 2),
                InColumn(new TextBlock { Classes = { "tr-center" }, Text = Strings.ColumnAuxiliaryPioneerAbbrev }, 3),
                InColumn(new TextBlock { Classes = { "tr-center" }, Text = Strings.ColumnHours }, 4),
                InColumn(new TextBlock { Text = Strings.ColumnRemarks }, 5)
            }
        });

        // The heading sits outside the ScrollViewer, so it stays in place while the month rows
        // scroll below it.
        var months = new Border
        {
            Classes = { "tr-months" },
            [!Visual.IsVisibleProperty] = new Binding("HasCards"),
            Child = new DockPanel
            {
                Children =
                {
                    monthHead,
                    new ScrollViewer
                    {
                        Content = new ItemsControl
                        {
                            [!ItemsControl.ItemsSourceProperty] = new Binding("MonthRows"),
                            ItemTemplate = new FuncDataTemplate<TransferredMonthRow>((_, _) => BuildMonthRow())
                        }
                    }
                }
            }
        };

        return new DockPanel { Children = { noCardsHint, yearRow, months } };
    }

    /// <summary>
    /// Three cards, for person, contact and emergency data. Each one binds its own rows collection,
    /// and the WrapPanel flows the cards onto new lines when the width runs out.
    /// </summary>
    private Control BuildPersonalTab()
    {
        return new ScrollViewer
        {
            Content = new WrapPanel
            {
                Classes = { "tr-info" },
                Children =
                {
                    InfoCard(Strings.TransferredPersonSection, "PersonRows"),
                    InfoCard(Strings.TransferredContactSection, "ContactRows"),
                    InfoCard(Strings.TransferredEmergencySection, "EmergencyRows")
                }
            }
        };
    }

    /// <summary>
    /// The Grid returned here sets its DataContext to Documents. All unqualified paths inside it,
    /// such as CountText, AddDocumentCommand, OpenInDocumentsCommand and Detail, therefore resolve
    /// against that object rather than the page view model.
    /// </summary>
    private Control BuildDocumentsTab()
    {
        // The "link" class only changes how the button looks. The OpenInDocumentsCommand binding
        // is what actually runs when it is clicked.
        var openButton = new Button
        {
            Classes = { "link" },
            [!Button.CommandProperty] = new Binding("OpenInDocumentsCommand"),
            Content = new StackPanel
            {
                Classes = { "icon-label" },
                Children =
                {
                    new TextBlock { Text = Strings.PrisonFacilityDocumentsOpen },
                    new FluentIcon { Classes = { "icon-14" }, Icon = AppIcon.OpenExternal }
                }
            }
        };

        // Column layout Auto,*,Auto: the empty star column pushes the open button to the right
        // edge, away from the folder icon and count.
        var masterHead = DockedTop(new Border
        {
            Classes = { "doc-master-head", "pub-doc-head" },
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                ColumnSpacing = 8,
                VerticalAlignment = VerticalAlignment.Center,
                Children =
                {
                    InColumn(new StackPanel
                    {
                        Classes = { "tr-pill" },
                        Children =
                        {
                            new FluentIcon { Classes = { "icon-14", "icon-muted" }, Icon = AppIcon.Folder },
                            new TextBlock
                            {
                                Classes = { "doc-count" },
                                [!TextBlock.TextProperty] = new Binding("CountText")
                            }
                        }
                    }, 0),
                    InColumn(openButton, 2)
                }
            }
        });

        // This path has no "Documents." prefix, unlike the summary button, because the Documents
        // DataContext set on the grid is already in scope here.
        var masterActions = DockedTop(new Border
        {
            Classes = { "pr-doc-actions" },
            Child = new Button
            {
                [!Button.CommandProperty] = new Binding("AddDocumentCommand"),
                Content = IconLabel(AppIcon.DocumentAdd, Strings.TransferredAddDocument)
            }
        });

        // DocumentListView has no DataContext of its own, so it inherits the Documents object from
        // the grid.
        var master = InColumn(new DockPanel
        {
            Classes = { "doc-master", "pub-doc-master" },
            Children =
            {
                masterHead,
                masterActions,
                new DocumentListView()
            }
        }, 0);

        // The hint and the detail pane overlap in one Panel, and their null and not-null checks on
        // Detail make sure only one is visible at a time.
        var detail = InColumn(new Panel
        {
            Children =
            {
                new TextBlock
                {
                    // Shown while Detail is null, meaning no document is chosen.
                    Classes = { "doc-detail-hint" },
                    Text = Strings.PrisonFacilityDocumentsSelectHint,
                    [!Visual.IsVisibleProperty] = new Binding("Detail") { Converter = ObjectConverters.IsNull }
                },
                new DocumentDetailPane
                {
                    [!StyledElement.DataContextProperty] = new Binding("Detail"),
                    [!Visual.IsVisibleProperty] = new Binding { Converter = ObjectConverters.IsNotNull }
                }
            }
        }, 1);

        // The master column is Auto, so the list takes its natural width and the detail pane
        // receives the remaining space.
        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            [!StyledElement.DataContextProperty] = new Binding("Documents"),
            Children = { master, detail }
        };
    }

    /// <summary>
    /// This is an instance method because it reads the view's Resources. All three cards share the
    /// one template registered in BuildLayout. If the key were not registered, the cast would give
    /// null and the rows would fall back to default item rendering.
    /// </summary>
    private Control InfoCard(string title, string rowsPath)
    {
        return new Border
        {
            Classes = { "pr-info-card" },
            Child = new StackPanel
            {
                Children =
                {
                    new TextBlock { Classes = { "pr-info-title" }, Text = title },
                    new ItemsControl
                    {
                        [!ItemsControl.ItemsSourceProperty] = new Binding(rowsPath),
                        ItemTemplate = (IDataTemplate?)Resources[InfoRowTemplateKey]
                    }
                }
            }
        };
    }

    /// <summary>
    /// Same layout as ValueField, but with a lock icon next to the label. It is used for the
    /// transfer date and the last month in the summary grid.
    /// </summary>
    private static Control LockedField(string label, string valuePath)
    {
        return new StackPanel
        {
            Classes = { "out-field" },
            Children =
            {
                new StackPanel
                {
                    Classes = { "tr-locked-label" },
                    Children =
                    {
                        new TextBlock { Classes = { "cd-field-label" }, Text = label },
                        new FluentIcon { Classes = { "icon-12", "icon-muted" }, Icon = AppIcon.LockClosed }
                    }
                },
                new TextBlock { [!TextBlock.TextProperty] = new Binding(valuePath) }
            }
        };
    }

    /// <summary>
    /// Label above value. The value TextBlock carries "tr-value" so it can be styled apart from the
    /// locked fields.
    /// </summary>
    private static Control ValueField(string label, string valuePath)
    {
        return new StackPanel
        {
            Classes = { "out-field" },
            Children =
            {
                new TextBlock { Classes = { "cd-field-label" }, Text = label },
                new TextBlock
                {
                    Classes = { "tr-value" },
                    [!TextBlock.TextProperty] = new Binding(valuePath)
                }
            }
        };
    }

    /// <summary>
    /// Icon followed by text. It is used as the content of most action buttons so their layout and
    /// class stay the same.
    /// </summary>
    private static Control IconLabel(AppIcon icon, string text)
    {
        return new StackPanel
        {
            Classes = { "icon-label" },
            Children =
            {
                new FluentIcon { Icon = icon },
                new TextBlock { Text = text }
            }
        };
    }

    /// <summary>
    /// Sets DockPanel.Dock to Top and returns the same instance, so a control can be docked inline
    /// in a Children initializer. The generic T keeps the caller's type, which is why results such
    /// as noCardsHint remain usable. The setting only matters when the parent is a DockPanel.
    /// </summary>
    private static T DockedTop<T>(T control) where T : Control
    {
        DockPanel.SetDock(control, Dock.Top);
        return control;
    }

    /// <summary>
    /// Sets the grid column and returns the control unchanged. The row stays at its default of 0,
    /// which is all the single-row grids in this view need.
    /// </summary>
    private static T InColumn<T>(T control, int column) where T : Control
    {
        Grid.SetColumn(control, column);
        return control;
    }

    /// <summary>
    /// Used for the two-row summary grid. For example, InCell(field, 1, 2) places the notes field
    /// in the second row, third column.
    /// </summary>
    private static T InCell<T>(T control, int row, int column) where T : Control
    {
        Grid.SetRow(control, row);
        Grid.SetColumn(control, column);
        return control;
    }
}
