/*
 * Creates a user control that builds its content from its paired Avalonia markup.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class ContactImportWizardView : UserControl
{
    public ContactImportWizardView()
    {
        InitializeComponent();
    }
}
