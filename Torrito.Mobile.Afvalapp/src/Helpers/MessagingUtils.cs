/*
 * Wraps Acr.UserDialogs so callers can show alerts and confirmation dialogs with localized titles
 * and texts from AppResources. The alert methods do not wait for the user. Only SendQuestion
 * awaits the user's answer.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torrito.Mobile.Afvalapp.Resx;

namespace Torrito.Mobile.Afvalapp.Helpers
{
    public static class MessagingUtils
    {
        public static void SendOfflineMessage()
        {
            SendAlert(AppResources.OfflineTitle, AppResources.OfflineText);
        }

        public static void SendAlert(string title, string message)
        {
            // UserDialogs takes the message before the title, so the two arguments appear in
            // swapped order here.
            UserDialogs.Instance.Alert(message, title, "OK");
        }

        public static void SendErrorAlert(string message)
        {
            UserDialogs.Instance.Alert(message, AppResources.ErrorOccurredTitle, "OK");
        }

        public static async Task<bool> SendQuestion(string title, string message, string okButton, string cancelButton)
        {
            // Returns true when the user taps okButton and false when they tap cancelButton.
            return await UserDialogs.Instance.ConfirmAsync(message, title, okButton, cancelButton);
        }

        public static void SendCouldntLoadAlert()
        {
            SendErrorAlert(AppResources.CouldntLoad);
        }
    }
}
