/*
 * Builds the view's template content: an empty StackPanel whose children sit 12 units apart.
 */
using System;
using Avalonia.Controls;
using Avalonia.Data;

namespace CongregationDirectoryManager.Desktop.Shell.Views
{
    public partial class MonthlyReportImportView : UserControl
    {
        private static class TemplateContent
        {
            public static object BuildPanel(IServiceProvider serviceProvider)
            {
                var panel = new StackPanel();
                // Between BeginInit and EndInit, initialization notifications are held until setup
                // completes.
                panel.BeginInit();
                // Template priority lets a local value set later override this spacing.
                panel.SetValue(StackPanel.SpacingProperty, 12d, BindingPriority.Template);
                panel.EndInit();
                return panel;
            }
        }
    }
}
