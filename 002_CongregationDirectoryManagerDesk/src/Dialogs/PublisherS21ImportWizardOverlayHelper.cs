namespace CongregationDirectoryManager.Desktop.Dialogs
{
    public static class PublisherS21ImportWizardOverlayHelper
    {
    }
}
