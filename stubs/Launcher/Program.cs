// Stand-in for the Android OS's part: boots the device, launches MainActivity with the launch
// intent the options describe, and passes the user's touches read from standard input to the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;

namespace MiviLio.Launcher
{
    public static class Program
    {
        private const string Usage = "usage: launcher [--data DIR] [--account EMAIL] [--locale xx-YY] [--share FILE...] [--extra KEY=VALUE]... [--deny PERMISSION]...";

        public static int Main(string[] args)
        {
            int started = Start(args);
            if (started != 0) return started;
            Console.Write(Screen.Show());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                try
                {
                    Console.Write(Screen.Run(line));
                }
                catch (Exception exception)
                {
                    Console.WriteLine("? " + exception.Message);
                }
            }
            return 0;
        }

        /// <summary>Boots the device and launches MainActivity as the options say; tests call it in-process.</summary>
        public static int Start(string[] args)
        {
            string data = "/tmp/mivilio-device";
            string account = null;
            string locale = null;
            var shares = new List<string>();
            var extras = new List<string>();
            var denied = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("--");
                switch (args[i])
                {
                    case "--data" when hasValue: data = args[++i]; break;
                    case "--account" when hasValue: account = args[++i]; break;
                    case "--locale" when hasValue: locale = args[++i]; break;
                    case "--extra" when hasValue: extras.Add(args[++i]); break;
                    case "--deny" when hasValue: denied.Add(args[++i]); break;
                    case "--share" when hasValue:
                        while (i + 1 < args.Length && !args[i + 1].StartsWith("--")) shares.Add(Path.GetFullPath(args[++i]));
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            Phone.Boot(data);
            Phone.Account = account;
            Phone.Locale = locale ?? "en-US";
            Phone.DeniedPermissions.UnionWith(denied);

            var intent = LaunchIntent(shares);
            foreach (var extra in extras)
            {
                int equals = extra.IndexOf('=');
                // Each --extra becomes a string extra here, while a real sender can put extras of
                // any type into the launch intent.
                intent.PutExtra(equals < 0 ? extra : extra.Substring(0, equals), equals < 0 ? string.Empty : extra.Substring(equals + 1));
            }
            if (shares.Count == 0) Phone.LaunchMain(intent);
            else Phone.Launch(intent);

            // The first start waits longer: the splash loads in the background.
            Phone.Main.WaitIdle(TimeSpan.FromSeconds(2), Screen.Timeout);
            return 0;
        }

        // Shared files are given to the device (content URIs): one as ACTION_SEND with EXTRA_STREAM,
        // several as ACTION_SEND_MULTIPLE with a list; the type comes from the extension.
        private static Intent LaunchIntent(List<string> shares)
        {
            // A plain launch gets an Intent with no action or category in this stub, whereas
            // Android's launcher starts the app with ACTION_MAIN and CATEGORY_LAUNCHER.
            if (shares.Count == 0) return new Intent();
            var uris = shares.Select(file => (IParcelable)Phone.GiveFile(file)).ToList();
            var types = shares.Select(file => MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(file).TrimStart('.').ToLowerInvariant())).Distinct().ToList();
            var type = types.Count == 1 ? types[0] : types.Select(t => t?.Split('/')[0]).Distinct().Count() == 1 ? types[0]?.Split('/')[0] + "/*" : "*/*";
            var intent = new Intent(uris.Count == 1 ? Intent.ActionSend : Intent.ActionSendMultiple).SetType(type);
            if (uris.Count == 1) intent.PutExtra(Intent.ExtraStream, uris[0]);
            else intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
            return intent.AddFlags(ActivityFlags.NewTask);
        }
    }
}
