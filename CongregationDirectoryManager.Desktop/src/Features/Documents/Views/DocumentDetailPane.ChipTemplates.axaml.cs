/*
 * Builds in code the item panels and data templates that the document detail pane uses for its
 * person, facility and label lists, plus a helper that scrolls a unit into view. Each chip
 * template ignores its data argument and instead binds by property name (Initials, DisplayName,
 * RemoveCommand and others) against whatever DataContext the items control gives the chip. Person
 * and facility chips share one layout and each gets its own remove button. ScrollUnitIntoView
 * waits for the next layout pass before scrolling.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

public partial class DocumentDetailPane : UserControl
{
    /// <summary>
    /// All three panel templates call CreateWrapPanel, so every list gets its own new horizontal
    /// WrapPanel in which chips wrap onto further rows.
    /// </summary>
    private static readonly FuncTemplate<Panel?> PersonsPanelTemplate = new(CreateWrapPanel);

    /// <summary>
    /// Both lambda parameters are discarded; the bindings inside the chip resolve later against the
    /// item set as its DataContext.
    /// </summary>
    private static readonly FuncDataTemplate<object> PersonTemplate = new((_, _) => BuildPersonChip());

    private static readonly FuncTemplate<Panel?> FacilitiesPanelTemplate = new(CreateWrapPanel);

    private static readonly FuncDataTemplate<object> FacilityTemplate = new((_, _) => BuildFacilityChip());

    /// <summary>
    /// Label items show only their Name text, with no icon or remove button.
    /// </summary>
    private static readonly FuncDataTemplate<object> LabelTemplate = new((_, _) => new TextBlock
    {
        [!TextBlock.TextProperty] = new Binding("Name"),
    });

    private static readonly FuncTemplate<Panel?> LabelsPanelTemplate = new(CreateWrapPanel);

    private static Panel? CreateWrapPanel() => new WrapPanel { Orientation = Orientation.Horizontal };

    /// <summary>
    /// One person chip: an icon with the initials, the full name as tooltip,
    /// and a remove button.
    /// </summary>
    private static Control BuildPersonChip()
    {
        var chip = new Border
        {
            Classes = { "doc-person" },
        };

        // The chip's style classes follow the bound IsOutsider and IsMissing values of its item.
        chip.BindClass("is-outsider", new Binding("IsOutsider"), null);
        chip.BindClass("is-missing", new Binding("IsMissing"), null);
        chip[!ToolTip.TipProperty] = new Binding("DisplayName");

        chip.Child = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            Children =
            {
                new FluentIcon
                {
                    Classes = { "icon-12" },
                    Icon = AppIcon.Person,
                },

                new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("Initials"),
                },

                BuildRemoveButton(),
            },
        };

        return chip;
    }

    /// <summary>
    /// One facility chip: same shape as a person chip, with the facility icon.
    /// </summary>
    private static Control BuildFacilityChip()
    {
        // Facility chips reuse the "doc-person" style class and add "is-facility", but get no
        // outsider or missing classes.
        var chip = new Border
        {
            Classes = { "doc-person", "is-facility" },
            [!ToolTip.TipProperty] = new Binding("DisplayName"),
        };

        chip.Child = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            Children =
            {
                new FluentIcon
                {
                    Classes = { "icon-12" },
                    Icon = AppIcon.Building,
                },

                new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("Initials"),
                },

                BuildRemoveButton(),
            },
        };

        return chip;
    }

    // Remove control (× glyph).
    private static Button BuildRemoveButton()
    {
        // A new button is built for every chip, because one control instance cannot sit in several
        // chips; clicking runs the item's RemoveCommand.
        var button = new Button
        {
            Classes = { "doc-person-x" },
            [!Button.CommandProperty] = new Binding("RemoveCommand"),
        };

        // The tooltip is a fixed localized string set once, not a binding.
        ToolTip.SetTip(button, Strings.DocumentPersonRemoveTooltip);

        button.Content = new FluentIcon
        {
            Classes = { "icon-12" },
            Icon = AppIcon.Dismiss,
        };

        return button;
    }

    /// <summary>
    /// Brings the container of <paramref name="unit"/> into view once the
    /// host has finished its next layout pass.
    /// </summary>
    private static void ScrollUnitIntoView(ItemsControl host, DocumentUnitViewModel unit)
    {
        void OnLayoutUpdated(object? sender, EventArgs e)
        {
            // The handler unsubscribes itself first, so each call scrolls at most once.
            host.LayoutUpdated -= OnLayoutUpdated;

            Control? container = host.ContainerFromItem(unit);

            // If the item has no container on the host, nothing is scrolled.
            if (container == null)
                return;

            container.BringIntoView();
        }

        // Waiting for layout gives a newly added unit time to get its container before the lookup.
        host.LayoutUpdated += OnLayoutUpdated;
    }
}
