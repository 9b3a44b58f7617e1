// Stand-in for Microsoft.AppCenter.AppCenter: Start and SetUserId, kept in memory for the run.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> Services = new List<Type>();

        static AppCenter()
        {
            Phone.Booted += (sender, e) =>
            {
                lock (Services) Services.Clear();
                UserId = null;
            };
        }

        /// <summary>The app secret given to Start; null before it.</summary>
        public static string AppSecret { get; private set; }

        /// <summary>The user id that later logs carry.</summary>
        public static string UserId { get; private set; }

        public static bool Configured => AppSecret != null;

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            lock (Services) Services.AddRange(services);
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }

        internal static bool IsStarted(Type service)
        {
            lock (Services) return Services.Contains(service);
        }
    }
}
