using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

// Hospeda o mesmo `DocumentListView` usado na tela de Documents
// (reutilizacao cross-feature). No header do panel existe o botao
// "Abrir em Documents".
//
// Dois paineis dentro de um Grid 2 colunas (o mesmo shell
// `doc-master` + painel detalhe condicional):
//   - DocumentListView (Column 0, shell pub-doc-master): a lista dos
//     documentos do publisher.
//   - DocumentDetailPane (Column 1): edicao do doc selecionado, so
//     aparece com um documento selecionado.
public partial class PublisherDocumentsPanel : UserControl
{
    /// <summary>
    /// The caller assigns DataContext; the bindings expect a PublisherDocumentsViewModel.
    /// </summary>
    public PublisherDocumentsPanel()
    {
        // The hosted DocumentListView has no DataContext of its own, so it inherits this one.
        InitializeComponent();
    }
}
