using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class ContactImportWizardView : UserControl
{
}
