// Stands in for Acr.UserDialogs (the phone's dialogs): each alert, confirm, toast and loading the app shows is recorded on
// UserDialogs.Instance.Shown for the screen printer and the tests; a confirm answers from ConfirmAnswers, else OK.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(ToastConfig cfg);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        public static UserDialogsStandIn Instance { get; } = new UserDialogsStandIn();
    }

    public enum DialogKind
    {
        Alert,
        Confirm,
        Toast,
        Loading
    }

    public record ShownDialog(DialogKind Kind, string Title, string Message);

    public class UserDialogsStandIn : IUserDialogs
    {
        sealed class Closer : IDisposable
        {
            /// <summary>
            /// Disposing does nothing here, while the object Acr.UserDialogs returns dismisses its
            /// dialog when disposed.
            /// </summary>
            public void Dispose() { }
        }

        public List<ShownDialog> Shown { get; } = new List<ShownDialog>();

        public Queue<bool> ConfirmAnswers { get; } = new Queue<bool>();

        public bool IsLoading { get; private set; }

        public void Clear()
        {
            lock (Shown)
            {
                Shown.Clear();
                ConfirmAnswers.Clear();
                IsLoading = false;
            }
        }

        void Record(DialogKind kind, string title, string message)
        {
            lock (Shown)
                Shown.Add(new ShownDialog(kind, title, message));
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Record(DialogKind.Alert, title, message);
            return new Closer();
        }

        public IDisposable Alert(AlertConfig config) => Alert(config.Message, config.Title, config.OkText);

        public async Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            // The user taps OK once the dialog is up: never within the work that showed it.
            await Task.Yield();
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config) => ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText);

        /// <summary>
        /// Completes at once without waiting for a tap, as Acr.UserDialogs would; okText and
        /// cancelText are not recorded.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            Record(DialogKind.Confirm, title, message);
            lock (Shown)
                return Task.FromResult(ConfirmAnswers.Count == 0 || ConfirmAnswers.Dequeue());
        }

        public void ShowLoading(string title = null)
        {
            Record(DialogKind.Loading, title, null);
            IsLoading = true;
        }

        public void HideLoading() => IsLoading = false;

        public IDisposable Toast(ToastConfig cfg)
        {
            Record(DialogKind.Toast, null, cfg.Message);
            return new Closer();
        }

        /// <summary>
        /// dismissTimer is ignored here, while Acr.UserDialogs uses it to set how long the toast
        /// stays up.
        /// </summary>
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title));
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }

        public AlertConfig SetTitle(string title) { Title = title; return this; }
        public AlertConfig SetMessage(string message) { Message = message; return this; }
        public AlertConfig SetOkText(string text) { OkText = text; return this; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }

        public ConfirmConfig SetTitle(string title) { Title = title; return this; }
        public ConfirmConfig SetMessage(string message) { Message = message; return this; }
        public ConfirmConfig SetOkText(string text) { OkText = text; return this; }
        public ConfirmConfig SetCancelText(string text) { CancelText = text; return this; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }

        // How long it shows and its action button are the phone's part: only the message is recorded.
        public ToastConfig SetDuration(TimeSpan? duration) => this;
        public ToastConfig SetAction(ToastAction action) => this;
    }

    public class ToastAction
    {
        public string Text { get; set; }
        public Action Action { get; set; }
    }
}
