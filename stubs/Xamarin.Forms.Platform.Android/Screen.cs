// Stand-in for the device's screen and touch: the shown page as text, and the user's touches done
// through Forms' public calls. The launcher and the tests call it; every command runs on the main
// looper and then waits until the device is idle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Screen
    {
        /// <summary>How long nothing must run on the main looper for the device to count as idle.</summary>
        public static TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(500);

        /// <summary>The longest a command waits for the device to become idle.</summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        private static int _toastsShown;
        private static int _urlsShown;
        private static int _eventsShown;

        static Screen()
        {
            Phone.Booted += (sender, args) => _toastsShown = _urlsShown = _eventsShown = 0;
        }

        /// <summary>
        /// The shown page as text: "# title", "[toolbar X]", labels, "[button]", "[entry name: text]",
        /// "[editor name: text]", "[switch name: on|off]", "[picker name: selected (options)]",
        /// "[image source]", "[progress N%]", "[busy]", "- row | parts", "[RendererView state]"; then
        /// "! title: message [accept] [cancel]" for open alerts, and "toast: ...", "url: ..." and the
        /// device's "intent: ...", "permission: ..." and "hub: ..." lines since the last call.
        /// </summary>
        public static string Show() => Phone.Main.Invoke(() =>
        {
            var text = new StringBuilder();
            if (Presenter.Activity == null || Presenter.Activity.IsFinishing) text.AppendLine("(the app is not shown)");
            Print(Read(), text);
            foreach (var alert in Alerts())
            {
                if (alert is AlertArguments a)
                {
                    text.AppendLine("! " + a.Title + ": " + a.Message + Buttons(a.Accept, a.Cancel));
                }
                else if (alert is ActionSheetArguments sheet)
                {
                    text.AppendLine("! " + sheet.Title + Buttons(sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).ToArray()));
                }
            }
            lock (Phone.Toasts)
            {
                foreach (var toast in Phone.Toasts.Skip(_toastsShown)) text.AppendLine("toast: " + toast);
                _toastsShown = Phone.Toasts.Count;
            }
            lock (Phone.OpenedUrls)
            {
                foreach (var url in Phone.OpenedUrls.Skip(_urlsShown)) text.AppendLine("url: " + url);
                _urlsShown = Phone.OpenedUrls.Count;
            }
            lock (Phone.Events)
            {
                foreach (var line in Phone.Events.Skip(_eventsShown)) text.AppendLine(line);
                _eventsShown = Phone.Events.Count;
            }
            return text.ToString();
        });

        /// <summary>Opens the flyout (menu) of the shown flyout page.</summary>
        public static bool Menu() => Act(() =>
        {
            for (var page = Presenter.Root(); page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                if (page is FlyoutPage flyout)
                {
                    flyout.IsPresented = true;
                    return true;
                }
            }
            return false;
        });

        /// <summary>
        /// Taps what shows the text (exact, else containing it): a button, toolbar item, list row,
        /// a view or span with a tap gesture, a view drawn by a renderer (by its type name).
        /// </summary>
        public static bool Tap(string text) => Act(() =>
        {
            var targets = All(Read()).SelectMany(line => line.Targets).Where(target => target.tap != null && target.name != null);
            var found = Find(targets, target => new[] { target.name }, text);
            return found.tap != null && found.tap();
        });

        /// <summary>Types the text into the entry or editor named by its placeholder, x:Name or the label before it.</summary>
        public static bool Type(string field, string text) => Act(() =>
        {
            var line = Find(All(Read()).Where(l => l.Element is InputView || l.Element is EntryCell), l => l.Names, field);
            if (line?.Element is InputView input && input.IsEnabled && !input.IsReadOnly)
            {
                input.Text = text;
                return true;
            }
            if (line?.Element is EntryCell cell && cell.IsEnabled)
            {
                cell.Text = text;
                return true;
            }
            return false;
        });

        /// <summary>Flips the switch named by the label before it (or x:Name), or the switch cell with that text.</summary>
        public static bool Toggle(string text) => Act(() =>
        {
            var line = Find(All(Read()).Where(l => l.Element is Switch || l.Element is SwitchCell), l => l.Names, text);
            if (line?.Element is Switch toggle && toggle.IsEnabled)
            {
                toggle.IsToggled = !toggle.IsToggled;
                return true;
            }
            if (line?.Element is SwitchCell cell && cell.IsEnabled)
            {
                cell.On = !cell.On;
                return true;
            }
            return false;
        });

        /// <summary>Selects the option with that text in the picker that offers it.</summary>
        public static bool Pick(string text) => Act(() =>
        {
            var options = All(Read()).Select(l => l.Element).OfType<Picker>().Where(p => p.IsEnabled)
                .SelectMany(picker => picker.Items.Select((name, index) => (picker, index, name)));
            var found = Find(options, option => new[] { option.name }, text);
            if (found.picker == null) return false;
            found.picker.SelectedIndex = found.index;
            return true;
        });

        /// <summary>
        /// Answers the alert on top: ACCEPT or CANCEL, or a button's text (an action sheet's buttons).
        /// A one-button alert takes either as its button.
        /// </summary>
        public static bool Answer(string answer) => Act(() =>
        {
            var alert = Alerts().LastOrDefault();
            bool Is(string button) => button != null && string.Equals(answer?.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase);
            if (alert is AlertArguments a)
            {
                if (Is("ACCEPT") || Is(a.Accept)) Presenter.Answer(a, a.Accept != null);
                else if (Is("CANCEL") || Is(a.Cancel)) Presenter.Answer(a, false);
                else return false;
                return true;
            }
            if (alert is ActionSheetArguments sheet)
            {
                var button = Is("CANCEL") ? sheet.Cancel : sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(Is);
                if (button == null) return false;
                Presenter.Answer(sheet, button);
                return true;
            }
            return false;
        });

        /// <summary>
        /// The back key; returns once what it closes, the alert on top or else the shown page, is no
        /// longer shown. A page that handles the key itself may open an alert instead.
        /// </summary>
        public static void Back()
        {
            var (page, alerts) = Phone.Main.Invoke(() => (Phone.CurrentActivity == Presenter.Activity ? Shown() : null, Alerts()));
            object closing = page == null ? null : alerts.LastOrDefault() ?? page;
            bool ownKey = page?.GetType().GetMethod("OnBackButtonPressed", BindingFlags.NonPublic | BindingFlags.Instance).DeclaringType != typeof(Page);
            Phone.Back();
            if (closing != null)
            {
                Phone.Main.WaitFor(() => Shown() != closing && !Alerts().Contains(closing) || ownKey && Alerts().Except(alerts).Any(), Timeout);
            }
            Wait();
        }

        /// <summary>The user's choice in the picker the app opened; false when none is open.</summary>
        public static bool Files(params string[] paths)
        {
            if (!Phone.PickerPending) return false;
            Phone.AnswerPicker(paths.Select(Path.GetFullPath).ToArray());
            Wait();
            return true;
        }

        /// <summary>A push message arrives with the KEY=VALUE data; the key "body" is the notification's body.</summary>
        public static void Push(params string[] pairs)
        {
            var data = new Dictionary<string, string>();
            string body = null;
            foreach (var pair in pairs)
            {
                int equals = pair.IndexOf('=');
                var key = equals < 0 ? pair : pair.Substring(0, equals);
                var value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                if (key == "body") body = value;
                else data[key] = value;
            }
            Phone.DeliverPush(data, body);
            Wait();
        }

        public static void Offline() => Act(() => { Phone.Online = false; return true; });

        public static void Online() => Act(() => { Phone.Online = true; return true; });

        /// <summary>Waits until the device is idle.</summary>
        public static void Wait() => Phone.Main.WaitIdle(Quiet, Timeout);

        /// <summary>
        /// Runs one command line as the launcher reads it (screen, menu, tap TEXT, type FIELD TEXT,
        /// toggle TEXT, pick TEXT, answer ACCEPT|CANCEL, back, files PATH..., push KEY=VALUE...,
        /// offline, online, wait); returns what to print: the screen, or a line starting with "?".
        /// Quoting with "..." keeps spaces in one word.
        /// </summary>
        public static string Run(string commandLine)
        {
            var words = Words(commandLine);
            if (words.Count == 0) return string.Empty;
            var rest = string.Join(" ", words.Skip(1));
            bool done;
            switch (words[0].ToLowerInvariant())
            {
                case "screen": return Show();
                case "menu": done = Menu(); break;
                case "tap": done = Tap(rest); break;
                case "type": done = words.Count > 1 && Type(words[1], string.Join(" ", words.Skip(2))); break;
                case "toggle": done = Toggle(rest); break;
                case "pick": done = Pick(rest); break;
                case "answer": done = Answer(rest); break;
                case "back": Back(); done = true; break;
                case "files": done = Files(words.Skip(1).ToArray()); break;
                case "push": Push(words.Skip(1).ToArray()); done = true; break;
                case "offline": Offline(); done = true; break;
                case "online": Online(); done = true; break;
                case "wait": Wait(); done = true; break;
                default: return "? unknown command: " + words[0] + Environment.NewLine;
            }
            return done ? Show() : "? nothing to " + words[0] + (rest.Length > 0 ? ": " + rest : string.Empty) + Environment.NewLine;
        }

        private static List<string> Words(string commandLine)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in (commandLine ?? string.Empty) + " ")
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(c); any = true; }
            }
            return words;
        }

        private static List<Line> Read()
        {
            var reader = new Reader();
            if (Presenter.Activity == null || Presenter.Activity.IsFinishing) return reader.Lines;
            Presenter.UpdateRenderers();
            reader.Page(Presenter.Displayed());
            return reader.Lines;
        }

        private static Page Shown() => Presenter.Activity == null || Presenter.Activity.IsFinishing ? null : Presenter.Displayed();

        private static List<object> Alerts()
        {
            lock (Presenter.Alerts) return Presenter.Alerts.ToList();
        }

        private static string Buttons(params string[] buttons) => string.Concat(buttons.Where(b => b != null).Select(b => " [" + b + "]"));

        // A touch runs on the main looper; what it throws crashes the app as on the device.
        private static bool Act(Func<bool> touch)
        {
            bool done = Phone.Main.Invoke(() =>
            {
                try
                {
                    return touch();
                }
                catch (Exception exception)
                {
                    Phone.ReportCrash(exception);
                    return true;
                }
            });
            Wait();
            return done;
        }
    }
}
