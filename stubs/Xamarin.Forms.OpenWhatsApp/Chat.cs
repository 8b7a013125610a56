// Stands in for Xamarin.Forms.OpenWhatsApp: opening a chat is recorded on the device (Chat.Opened) instead of launching WhatsApp.
using System.Collections.Generic;

namespace Xamarin.Forms.OpenWhatsApp
{
    public static class Chat
    {
        public static readonly List<string> Opened = new List<string>();

        public static void Open(string number, string message)
        {
            lock (Opened)
                Opened.Add(number);
        }
    }
}
