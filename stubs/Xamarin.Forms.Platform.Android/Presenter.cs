// Stand-in for the Android platform's page presentation (Platform and the page renderers): shows
// the application's pages, raises their appearing/disappearing, shows alerts and creates the
// exported renderers for the shown elements.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal static class Presenter
    {
        private static readonly object Subscriber = new object();
        private static readonly HashSet<Page> Watched = new HashSet<Page>();
        private static readonly Dictionary<VisualElement, IRenderer> Renderers = new Dictionary<VisualElement, IRenderer>();
        private static List<Page> _visible = new List<Page>();
        private static bool _refreshPosted;

        /// <summary>Alerts and action sheets (AlertArguments, ActionSheetArguments) waiting for an answer, oldest first.</summary>
        internal static readonly List<object> Alerts = new List<object>();

        internal static Activity Activity { get; private set; }

        internal static Application App { get; private set; }

        static Presenter()
        {
            Subscribe();
            Phone.Booted += (sender, args) => Phone.Main.Invoke(() =>
            {
                Reset();
                ForgetLastRun();
                Subscribe();
            });
        }

        // Only a page the platform shows (one with a renderer) gets its alert: a popped page's stays unanswered.
        private static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, arguments) => { if (Shows(page)) lock (Alerts) Alerts.Add(arguments); });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, arguments) => { if (Shows(page)) lock (Alerts) Alerts.Add(arguments); });
        }

        // The main page, the modal pages and what they contain.
        private static bool Shows(Page page)
        {
            if (App == null) return false;
            var shown = new List<Page>();
            Collect(App.MainPage, shown);
            foreach (var modal in App.NavigationProxy.ModalStack) Collect(modal, shown);
            for (Element element = page; element != null; element = element.Parent)
            {
                if (element is Page owner && shown.Contains(owner)) return true;
            }
            return false;
        }

        // A boot starts a new process: Forms forgets the last run's message subscribers and the
        // services DependencyService created (internals: no public call does this).
        private static void ForgetLastRun()
        {
            const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            var clear = typeof(MessagingCenter).GetMethod("ClearSubscribers", Hidden);
            clear.Invoke(clear.IsStatic ? null : MessagingCenter.Instance, null);
            var implementations = (IDictionary)typeof(DependencyService).GetField("DependencyImplementations", Hidden).GetValue(null);
            var forgotten = new List<(object old, System.Type service)>();
            foreach (DictionaryEntry entry in implementations)
            {
                var implementor = (System.Type)entry.Value?.GetType().GetProperty("ImplementorType").GetValue(entry.Value);
                if (implementor == null) continue;
                var instance = entry.Value.GetType().GetProperty("GlobalInstance");
                if (instance.GetValue(entry.Value) is object old) forgotten.Add((old, (System.Type)entry.Key));
                instance.SetValue(entry.Value, null);
            }
            // A static of the app that kept such a service (resolved once a process) gets the new process's.
            var get = typeof(DependencyService).GetMethods().First(m => m.Name == nameof(DependencyService.Get) && m.GetParameters().Length == 1);
            var fields = forgotten.Select(f => f.old.GetType().Assembly).Distinct().SelectMany(assembly => assembly.GetTypes())
                .SelectMany(type => type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                .Where(field => !field.IsInitOnly && !field.IsLiteral && !field.DeclaringType.ContainsGenericParameters);
            foreach (var field in fields.ToList())
            {
                var kept = field.GetValue(null);
                foreach (var (old, service) in forgotten.Where(f => kept != null && ReferenceEquals(f.old, kept)).Take(1))
                    field.SetValue(null, get.MakeGenericMethod(service).Invoke(null, new object[] { DependencyFetchTarget.GlobalInstance }));
            }
        }

        internal static void Show(Activity activity, Application application)
        {
            Reset();
            Activity = activity;
            App = application;
            application.PropertyChanged += (sender, args) =>
            {
                if (sender == App && args.PropertyName == nameof(Application.MainPage)) PostRefresh();
            };
            // The platform hides the page under a modal at once, before the push's task completes.
            application.ModalPushed += (sender, args) => { if (sender == App) { if (Phone.Main.IsMainThread) Refresh(); else PostRefresh(); } };
            application.ModalPopped += (sender, args) => { if (sender == App) PostRefresh(); };
            PostRefresh();
        }

        private static void Reset()
        {
            foreach (var renderer in Renderers.Values) renderer.Dispose();
            Renderers.Clear();
            lock (Alerts) Alerts.Clear();
            Watched.Clear();
            _visible = new List<Page>();
            App = null;
            Activity = null;
        }

        /// <summary>The page on top: the last modal page, else the main page.</summary>
        internal static Page Root()
        {
            if (App == null) return null;
            var modals = App.NavigationProxy.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
        }

        /// <summary>The page the user sees: the open flyout, else the detail, the current page of a container.</summary>
        internal static Page Displayed()
        {
            var page = Root();
            while (true)
            {
                if (page is FlyoutPage flyout) page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                else if (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
                else return page;
            }
        }

        // Changes come from any thread; the pages are shown on the main looper.
        private static void PostRefresh()
        {
            lock (Watched)
            {
                if (_refreshPosted) return;
                _refreshPosted = true;
            }
            Phone.Main.Post(Refresh);
        }

        internal static void Refresh()
        {
            lock (Watched) _refreshPosted = false;
            if (App == null) return;
            var shown = new List<Page>();
            Collect(Root(), shown);
            var gone = _visible.Where(page => !shown.Contains(page)).Reverse().ToList();
            var come = shown.Where(page => !_visible.Contains(page)).ToList();
            _visible = shown;
            foreach (var page in shown)
            {
                page.IsPlatformEnabled = true;
                if (Watched.Add(page)) page.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName is "Detail" or "Flyout" or "Master" or "CurrentPage") PostRefresh();
                };
            }
            foreach (var page in gone) page.SendDisappearing();
            foreach (var page in come) page.SendAppearing();
            UpdateRenderers();
        }

        // A flyout page shows its flyout and detail (the drawer stays attached), a container its current page.
        private static void Collect(Page page, List<Page> shown)
        {
            if (page == null || shown.Contains(page)) return;
            shown.Add(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, shown);
                Collect(flyout.Detail, shown);
            }
            else if (page is IPageContainer<Page> container)
            {
                Collect(container.CurrentPage, shown);
            }
        }

        /// <summary>Creates the exported renderers of the shown elements; disposes those of elements that left the app.</summary>
        internal static void UpdateRenderers()
        {
            foreach (var page in _visible)
            {
                foreach (var element in page.Descendants().OfType<VisualElement>().Where(e => !(e is Page)))
                {
                    if (Renderers.ContainsKey(element)) continue;
                    var type = Registrar.Registered.GetHandlerType(element.GetType());
                    if (type == null || !typeof(IRenderer).IsAssignableFrom(type)) continue;
                    var renderer = (IRenderer)System.Activator.CreateInstance(type, Activity);
                    Renderers[element] = renderer;
                    renderer.SetElement(element);
                }
            }
            foreach (var element in Renderers.Keys.Where(e => !InApp(e)).ToList())
            {
                Renderers[element].Dispose();
                Renderers.Remove(element);
            }
        }

        private static bool InApp(Element element)
        {
            while (element.Parent != null) element = element.Parent;
            return element == App;
        }

        internal static IRenderer RendererOf(VisualElement element) => Renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>
        /// The back key: an open alert is cancelled; a modal page handles it or is popped; else the
        /// main page handles it. False lets the activity finish.
        /// </summary>
        internal static bool BackPressed()
        {
            if (App == null) return false;
            object alert;
            lock (Alerts) alert = Alerts.LastOrDefault();
            if (alert != null)
            {
                Answer(alert, null);
                return true;
            }
            var modals = App.NavigationProxy.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed()) App.NavigationProxy.PopModalAsync();
                return true;
            }
            return App.MainPage?.SendBackButtonPressed() == true;
        }

        /// <summary>Closes an alert with the pressed button: true/false for an alert, the button text for an action sheet.</summary>
        internal static void Answer(object alert, object result)
        {
            lock (Alerts) Alerts.Remove(alert);
            if (alert is AlertArguments arguments) arguments.SetResult(result is bool accepted && accepted);
            else ((ActionSheetArguments)alert).SetResult(result as string);
        }
    }
}
