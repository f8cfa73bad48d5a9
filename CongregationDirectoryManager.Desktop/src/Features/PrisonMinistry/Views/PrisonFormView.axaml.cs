/*
 * Avalonia user control whose constructor builds its layout from XAML markup.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views
{
    public partial class PrisonFormView : UserControl
    {
        public PrisonFormView()
        {
            // Passing true has the generated initializer load the XAML.
            InitializeComponent(true);
        }
    }
}
