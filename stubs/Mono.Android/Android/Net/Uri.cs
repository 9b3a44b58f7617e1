// Stand-in for Android.Net.Uri: a parsed URI reference (scheme, authority, path).
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            var rest = text.Split('#')[0];
            int colon = rest.IndexOf(':');
            int stop = rest.IndexOfAny(new[] { '/', '?' });
            if (colon > 0 && (stop < 0 || colon < stop))
            {
                Scheme = rest.Substring(0, colon);
                rest = rest.Substring(colon + 1);
            }
            rest = rest.Split('?')[0];
            if (rest.StartsWith("//"))
            {
                rest = rest.Substring(2);
                int slash = rest.IndexOf('/');
                Authority = Decode(slash < 0 ? rest : rest.Substring(0, slash));
                rest = slash < 0 ? string.Empty : rest.Substring(slash);
            }
            // Opaque URIs get a path here ("mailto:a@b" gives "a@b"), whereas Android gives them a
            // null path.
            EncodedPath = rest;
        }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        /// <summary>
        /// Android's fromFile percent-encodes the path, but this stub appends it raw, so a "%20" in
        /// a file name becomes a space in Path.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme { get; }

        public string Authority { get; }

        public string Host
        {
            get
            {
                if (Authority == null) return null;
                var host = Authority.Substring(Authority.LastIndexOf('@') + 1);
                int port = host.LastIndexOf(':');
                return port >= 0 && !host.EndsWith("]") ? host.Substring(0, port) : host;
            }
        }

        public string EncodedPath { get; }

        public string Path => string.IsNullOrEmpty(EncodedPath) ? null : Decode(EncodedPath);

        public IList<string> PathSegments
        {
            get
            {
                var segments = new List<string>();
                foreach (var part in EncodedPath.Split('/'))
                {
                    if (part.Length > 0) segments.Add(Decode(part));
                }
                return segments;
            }
        }

        public string LastPathSegment
        {
            get
            {
                var segments = PathSegments;
                return segments.Count == 0 ? null : segments[segments.Count - 1];
            }
        }

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();

        private static string Decode(string text) => System.Uri.UnescapeDataString(text);
    }
}
