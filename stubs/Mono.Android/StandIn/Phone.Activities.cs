// Stand-in for Android's activity manager: routes intents to the app's activities by their
// [Activity]/[IntentFilter] attributes, keeps the back stack and drives the lifecycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.StandIn
{
    public static partial class Phone
    {
        private static readonly List<Activity> Stack = new List<Activity>();
        private static (Activity activity, int requestCode)? _pendingPick;

        static Phone()
        {
            Booted += (sender, args) =>
            {
                // A boot is a new process: no activities, no pending screens, no answers given yet.
                lock (Stack) Stack.Clear();
                lock (StartedIntents) StartedIntents.Clear();
                _pendingPick = null;
                lock (Gate) _application = null;
                RefusedPermissions.Clear();
                GrantedPermissions.Clear();
                _processStarted = false;
            };
        }

        /// <summary>Intents no activity of the app takes: the OS's own screens (chooser, settings, gallery).</summary>
        public static List<Intent> StartedIntents { get; } = new List<Intent>();

        /// <summary>The activity on top of the back stack; null when the app shows none.</summary>
        public static Activity CurrentActivity
        {
            get { lock (Stack) return Stack.LastOrDefault(a => !a.IsFinishing) ?? Stack.LastOrDefault(); }
        }

        /// <summary>The app's activities, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (Stack) return Stack.ToArray(); }
        }

        /// <summary>Whether a picker the app started waits for the user's choice.</summary>
        public static bool PickerPending => _pendingPick != null;

        /// <summary>
        /// Launches the app's activity that takes the intent (the main launcher one when the intent
        /// has no action). Off the main thread it waits until OnCreate and OnResume have run.
        /// </summary>
        public static void Launch(Intent intent)
        {
            var type = ResolveActivity(intent) ?? throw new InvalidOperationException("No activity takes " + intent);
            if (Main.IsMainThread) Main.Post(() => StartOnMain(type, intent, null, -1));
            else Main.Invoke(() => StartOnMain(type, intent, null, -1));
        }

        /// <summary>Launches the main activity as the home screen does; the extras come from the given intent.</summary>
        public static void LaunchMain(Intent extrasIntent = null)
        {
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            if (extrasIntent?.Extras != null) intent.PutExtras(extrasIntent.Extras);
            Launch(intent);
        }

        /// <summary>The back key: the current activity's OnBackPressed on the main looper.</summary>
        public static void Back() => Main.Post(() => CurrentActivity?.OnBackPressed());

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            if (intent.Action == Intent.ActionView && (intent.Data?.Scheme == "http" || intent.Data?.Scheme == "https"))
            {
                OpenUrl(intent.Data.ToString());
                return;
            }
            var type = intent.Action == Intent.ActionChooser ? null : ResolveActivity(intent);
            if (type != null)
            {
                Main.Post(() => StartOnMain(type, intent, from as Activity, requestCode));
                return;
            }
            lock (StartedIntents) StartedIntents.Add(intent);
            var target = intent.Action == Intent.ActionChooser ? intent.GetParcelableExtra(Intent.ExtraIntent) as Intent : intent;
            Record("intent: " + Describe(target));
            if (requestCode >= 0 && from is Activity activity
                && (target?.Action == Intent.ActionPick || target?.Action == Intent.ActionGetContent))
            {
                _pendingPick = (activity, requestCode);
            }
        }

        /// <summary>
        /// The user's choice in the picker the app started: the files are given to the device and
        /// the activity gets OnActivityResult (one file as Data, several as ClipData); none cancels.
        /// </summary>
        public static void AnswerPicker(params string[] paths)
        {
            var pending = _pendingPick ?? throw new InvalidOperationException("No picker is open.");
            _pendingPick = null;
            Main.Invoke(() =>
            {
                Intent data = null;
                if (paths != null && paths.Length > 0)
                {
                    var uris = paths.Select(GiveFile).ToList();
                    data = new Intent();
                    if (uris.Count == 1)
                    {
                        data.SetDataAndType(uris[0], MediaType(paths[0]));
                    }
                    else
                    {
                        var clip = new ClipData("files", paths.Select(MediaType).Distinct().ToArray(), new ClipData.Item(uris[0]));
                        foreach (var uri in uris.Skip(1)) clip.AddItem(new ClipData.Item(uri));
                        data.ClipData = clip;
                    }
                }
                pending.activity.PerformActivityResult(pending.requestCode, data == null ? Result.Canceled : Result.Ok, data);
            });
        }

        // "ACTION TYPE DATA", then EXTRA_STREAM's URI with its content's size as the content resolver reads it.
        private static string Describe(Intent intent)
        {
            var parts = new List<string> { intent.Action, intent.Type, intent.Data?.ToString() };
            if (intent.GetParcelableExtra(Intent.ExtraStream) is Android.Net.Uri stream)
            {
                long size;
                using (var content = Application.Context.ContentResolver.OpenInputStream(stream)) size = content.Length;
                parts.Add(stream + " (" + size + " bytes)");
            }
            return string.Join(" ", parts.Where(part => !string.IsNullOrEmpty(part)));
        }

        internal static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            Main.Post(() => Remove(activity));
        }

        private static void Remove(Activity activity)
        {
            bool wasTop;
            lock (Stack)
            {
                if (!Stack.Contains(activity)) return;
                wasTop = Stack.Last() == activity;
                Stack.Remove(activity);
            }
            if (activity.Resumed) activity.PerformPause();
            activity.PerformDestroy();
            var caller = activity.ResultTo;
            if (caller != null && Activities.Contains(caller))
            {
                caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            var top = CurrentActivity;
            if (wasTop && top != null && !top.Resumed && !top.IsFinishing) top.PerformResume();
        }

        private static void StartOnMain(Type type, Intent intent, Activity caller, int requestCode)
        {
            OnProcessStart();
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var mode = attribute?.LaunchMode ?? LaunchMode.Multiple;
            var top = CurrentActivity;
            Activity existing;
            lock (Stack) existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            bool singleTop = intent.Flags.HasFlag(ActivityFlags.SingleTop) || mode == LaunchMode.SingleTop;
            bool reuse = existing != null && (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance
                || (intent.Flags.HasFlag(ActivityFlags.ClearTop) && singleTop) || (singleTop && existing == top));
            if (existing != null && intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                // ClearTop finishes what lies above; without SingleTop the activity itself is renewed too.
                foreach (var above in Activities.SkipWhile(a => a != existing).Skip(reuse ? 1 : 0).Reverse())
                {
                    Close(above);
                }
            }
            if (reuse)
            {
                if (top != null && top != existing && top.Resumed) top.PerformPause();
                existing.PerformNewIntent(intent);
                if (!existing.Resumed) existing.PerformResume();
                return;
            }
            top = CurrentActivity;
            if (top != null && top.Resumed) top.PerformPause();
            if (top != null && top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Close(top);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            if (requestCode >= 0)
            {
                activity.ResultTo = caller;
                activity.RequestCode = requestCode;
            }
            lock (Stack) Stack.Add(activity);
            activity.PerformCreate(null);
            if (!activity.IsFinishing) activity.PerformResume();
        }

        private static void Close(Activity activity)
        {
            activity.IsFinishing = true;
            lock (Stack) Stack.Remove(activity);
            if (activity.Resumed) activity.PerformPause();
            activity.PerformDestroy();
        }

        /// <summary>The activity class an intent starts: explicit, the main launcher, or by intent filter.</summary>
        public static Type ResolveActivity(Intent intent)
        {
            if (intent.Component != null) return intent.Component.Type;
            var activities = AppTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>() != null).ToList();
            if (intent.Action == null || (intent.Action == Intent.ActionMain && intent.Categories?.Contains(Intent.CategoryLauncher) != false))
            {
                return activities.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
            }
            return activities.FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => Matches(f, intent)));
        }

        private static bool Matches(IntentFilterAttribute filter, Intent intent)
        {
            if (filter.Actions == null || !filter.Actions.Contains(intent.Action)) return false;
            var categories = (intent.Categories ?? new List<string>()).Concat(new[] { Intent.CategoryDefault });
            if (!categories.All(c => filter.Categories?.Contains(c) == true)) return false;
            var schemes = Join(filter.DataScheme, filter.DataSchemes);
            var types = Join(filter.DataMimeType, filter.DataMimeTypes);
            var data = intent.Data;
            var type = intent.Type ?? (data?.Scheme == "content" || data?.Scheme == "file" ? Application.Context.ContentResolver.GetType(data) : null);
            if (schemes.Count == 0)
            {
                if (data != null && !(types.Count > 0 && (data.Scheme == "content" || data.Scheme == "file"))) return false;
            }
            else
            {
                if (data == null || !schemes.Contains(data.Scheme)) return false;
                var hosts = Join(filter.DataHost, filter.DataHosts);
                if (hosts.Count > 0 && !hosts.Contains(data.Host)) return false;
                var paths = Join(filter.DataPath, filter.DataPaths);
                if (paths.Count > 0 && !paths.Contains(data.Path)) return false;
                if (filter.DataPathPrefix != null && (data.Path ?? string.Empty).StartsWith(filter.DataPathPrefix) == false) return false;
            }
            return types.Count == 0 ? type == null : type != null && types.Any(t => MimeMatches(t, type));
        }

        // Wildcards on either side: "video/*" takes "video/mp4", and "*/*" or "image/*" from the
        // intent asks for any filter type of that kind.
        private static bool MimeMatches(string filterType, string intentType)
        {
            if (filterType == intentType || filterType == "*/*" || intentType == "*/*") return true;
            var filterParts = filterType.Split('/');
            var intentParts = intentType.Split('/');
            return filterParts[0] == intentParts[0] && (filterParts.Length < 2 || intentParts.Length < 2 || filterParts[1] == "*" || intentParts[1] == "*");
        }

        private static List<string> Join(string one, string[] many)
        {
            var all = new List<string>();
            if (one != null) all.Add(one);
            if (many != null) all.AddRange(many);
            return all;
        }

        private static List<Type> _appTypes;

        /// <summary>The types of the installed app: the loaded assemblies built on this binding, and those beside them.</summary>
        internal static List<Type> AppTypes()
        {
            lock (Gate)
            {
                if (_appTypes != null) return _appTypes;
                var self = typeof(Phone).Assembly.GetName().Name;
                var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
                // The package's assemblies all load at start (Xamarin.Android preloads them), also
                // those no loaded one references, such as a renderer library: load what lies beside.
                foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    if (assemblies.Any(a => a.GetName().Name == name)) continue;
                    try { assemblies.Add(Assembly.LoadFrom(file)); }
                    catch (Exception) { /* not an assembly of ours */ }
                }
                var types = TypesOf(assemblies, self);
                if (types.Any(IsMainLauncher)) _appTypes = types;
                return types;
            }
        }

        private static bool IsMainLauncher(Type type) => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true;

        private static List<Type> TypesOf(IEnumerable<Assembly> assemblies, string binding)
        {
            var types = new List<Type>();
            foreach (var assembly in assemblies.Where(a => a.GetReferencedAssemblies().Any(r => r.Name == binding)))
            {
                try { types.AddRange(assembly.GetTypes()); }
                catch (ReflectionTypeLoadException exception) { types.AddRange(exception.Types.Where(t => t != null)); }
            }
            return types;
        }
    }
}
