// Stand-in for Acr.UserDialogs: alerts, confirms, action sheets and the loading text, shown on the phone's screen; each completes when the user taps one of its buttons there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Clear, Gradient, None }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    /// <summary>An open dialog: what it shows, and what tapping one of its buttons does.</summary>
    public class Dialog
    {
        internal Dialog(string title, string message, string[] buttons, Action<string> onTap)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
            _onTap = onTap;
        }

        readonly Action<string> _onTap;

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>Closes the dialog with the button the user tapped.</summary>
        public void Tap(string button)
        {
            UserDialogs.Instance.Close(this);
            _onTap(button);
        }
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        readonly List<Dialog> _open = new List<Dialog>();

        /// <summary>The dialog on top, or null.</summary>
        public Dialog Current
        {
            get { lock (_open) return _open.LastOrDefault(); }
        }

        /// <summary>The text of the loading indicator while it is shown, else null.</summary>
        public string LoadingText { get; private set; }

        void Open(Dialog dialog)
        {
            lock (_open) _open.Add(dialog);
        }

        internal void Close(Dialog dialog)
        {
            lock (_open) _open.Remove(dialog);
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            AlertAsync(message, title, okText);
            // Returns null in this stub, unlike Acr.UserDialogs, whose Alert returns an
            // IDisposable that closes the dialog; here it stays open until a button is tapped.
            return null;
        }

        /// <summary>
        /// The cancel token is ignored here, as it is in ConfirmAsync and ActionSheetAsync; in
        /// Acr.UserDialogs, cancelling the token closes the dialog.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Open(new Dialog(title, message, new[] { okText ?? "OK" }, button => done.TrySetResult(true)));
            return done.Task;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var ok = okText ?? "OK";
            Open(new Dialog(title, message, new[] { ok, cancelText ?? "Cancel" }, button => done.TrySetResult(button == ok)));
            return done.Task;
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            Open(new Dialog(config.Title, config.Message, new[] { config.OkText, config.CancelText }, button => config.OnAction?.Invoke(button == config.OkText)));
            // Returns null in this stub, unlike the library, whose Confirm returns an IDisposable
            // that closes the dialog.
            return null;
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var all = buttons.Concat(new[] { destructive, cancel }).Where(b => b != null).ToArray();
            Open(new Dialog(title, null, all, button => done.TrySetResult(button)));
            return done.Task;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingText = title ?? "Loading";
        }

        public void HideLoading()
        {
            LoadingText = null;
        }
    }
}
