// Stand-in for Android.App.AlertDialog and its Builder: a dialog the device shows until a button
// is pressed (AlertDialog.Showing lists the open ones).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace Android.App
{
    public class AlertDialog : Java.Lang.Object
    {
        /// <summary>Dialogs on screen, oldest first.</summary>
        public static List<AlertDialog> Showing { get; } = new List<AlertDialog>();

        private readonly Dictionary<DialogButtonType, Button> _buttons = new Dictionary<DialogButtonType, Button>();

        private AlertDialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public void Show()
        {
            lock (Showing) Showing.Add(this);
        }

        public void Dismiss()
        {
            lock (Showing) Showing.Remove(this);
        }

        /// <summary>The dialog's button (DialogButtonType as int); null when it has none.</summary>
        public Button GetButton(int whichButton)
            => _buttons.TryGetValue((DialogButtonType)whichButton, out var button) ? button : null;

        private void AddButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (sender, args) =>
            {
                // The dialog is dismissed before the handler runs here, whereas Android's
                // AlertDialog calls the listener first and dismisses afterwards.
                Dismiss();
                handler?.Invoke(this, new DialogClickEventArgs((int)which));
            };
            // Buttons exist from Create on in this stub, so GetButton finds them before Show,
            // whereas Android's AlertDialog gives null until the dialog has been shown.
            _buttons[which] = button;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private string _title;
            private string _message;
            private readonly List<(DialogButtonType, string, EventHandler<DialogClickEventArgs>)> _buttons = new List<(DialogButtonType, string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context)
            {
                _context = context;
            }

            public Builder SetTitle(string title) { _title = title; return this; }

            public Builder SetMessage(string message) { _message = message; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((DialogButtonType.Positive, text, handler)); return this; }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((DialogButtonType.Negative, text, handler)); return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context) { Title = _title, Message = _message };
                foreach (var (which, text, handler) in _buttons) dialog.AddButton(which, text, handler);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace Android.Content
{
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : System.EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
