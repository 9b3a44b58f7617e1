// Stand-in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: sets Forms up on the device
// and registers what the app's assemblies export, as the platform does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The context Forms was initialised with (the activity).</summary>
        internal static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            LoadReferences(activity.GetType().Assembly);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            // Renderers, effects and [Dependency] implementations of every loaded assembly.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        // The app's assemblies are loaded before the scan, as the installed package has them all.
        private static void LoadReferences(Assembly root)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().GroupBy(a => a.GetName().Name).ToDictionary(g => g.Key, g => g.First());
            var seen = new HashSet<string> { root.GetName().Name };
            var pending = new Queue<Assembly>(new[] { root });
            while (pending.Count > 0)
            {
                foreach (var reference in pending.Dequeue().GetReferencedAssemblies())
                {
                    if (reference.Name.StartsWith("System") || reference.Name == "netstandard" || reference.Name == "mscorlib" || !seen.Add(reference.Name))
                    {
                        continue;
                    }
                    try
                    {
                        pending.Enqueue(loaded.TryGetValue(reference.Name, out var assembly) ? assembly : Assembly.Load(reference));
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        // Referenced but not shipped: nothing in it to register.
                    }
                }
            }
        }
    }
}
