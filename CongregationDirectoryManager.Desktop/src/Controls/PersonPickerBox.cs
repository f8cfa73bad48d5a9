using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Controls.Templates;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Controls;

/// <summary>
/// A type-ahead person picker over link target options, matched by display name regardless
/// of diacritics. Options without a target are never offered. Clearing the text clears the
/// selection. StyleKeyOverride re-keys the control onto the stock AutoCompleteBox theme.
/// </summary>
public class PersonPickerBox : AutoCompleteBox
{
    protected override Type StyleKeyOverride => typeof(AutoCompleteBox);

    public PersonPickerBox()
    {
        // Zero lets the dropdown open and filter on empty or very short text.
        MinimumPrefixLength = 0;
        ValueMemberBinding = new Binding(nameof(LinkTargetOption.DisplayName));
        ItemFilter = (search, item) =>
            item is LinkTargetOption option
            && option.Target is not null
            && DiacriticFolding.Contains(option.DisplayName, search);
        ItemTemplate = new FuncDataTemplate<LinkTargetOption>(
            (_, _) =>
            {
                var text = new TextBlock();
                // The text is bound rather than set once, so a recycled TextBlock shows the name
                // of its new option.
                text[!TextBlock.TextProperty] = new Binding(nameof(LinkTargetOption.DisplayName));
                return text;
            },
            supportsRecycling: true);

        // Whitespace-only text also counts as cleared and drops the selection.
        TextChanged += (_, _) =>
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                SelectedItem = null;
            }
        };
    }
}
