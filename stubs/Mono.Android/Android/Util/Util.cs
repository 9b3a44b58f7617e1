// Stand-in for Android.Util.Log: the device's logcat.
using System;
using System.Collections.Generic;

namespace Android.Util
{
    public static class Log
    {
        /// <summary>Every line logged, as "LEVEL/tag: message"; errors also go to standard error.</summary>
        public static List<string> Lines { get; } = new List<string>();

        private static int Write(string level, string tag, string message)
        {
            var line = $"{level}/{tag}: {message}";
            lock (Lines) Lines.Add(line);
            if (level == "E") Console.Error.WriteLine(line);
            return line.Length;
        }

        public static int Debug(string tag, string message) => Write("D", tag, message);

        public static int Info(string tag, string message) => Write("I", tag, message);

        public static int Warn(string tag, string message) => Write("W", tag, message);

        public static int Error(string tag, string message) => Write("E", tag, message);
    }
}
