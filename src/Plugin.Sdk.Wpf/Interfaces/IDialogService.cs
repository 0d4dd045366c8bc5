/*
 * Shows a notification with a title, a message and a button caption.
 */
namespace Plugin.Sdk.Wpf.Interfaces
{
    public interface IDialogService
    {
        void ShowNotification(string title, string message, string buttonText);
    }
}
