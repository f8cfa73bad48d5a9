using CongregationDirectoryManager.Core.Features.Documents;
using CongregationDirectoryManager.Desktop.Features.Documents;
using CongregationDirectoryManager.Desktop.Features.Shared.Localization;
using System.Text.Json;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.Input;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

/// <summary>
/// Right-hand detail pane for the Documents page. Displays the
/// currently-selected document as page thumbnails and a page stack.
/// </summary>
public partial class DocumentDetailPane : UserControl
{
}
