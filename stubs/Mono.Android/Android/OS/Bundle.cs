// Stand-in for Android.OS.Bundle and IParcelable: a map of keys to values.
using System.Collections;
using System.Collections.Generic;

namespace Android.OS
{
    public interface IParcelable
    {
    }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => new List<string>(_values.Keys);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void PutString(string key, string value) => _values[key] = value;

        public void PutParcelable(string key, IParcelable value) => _values[key] = value;

        internal void PutObject(string key, object value) => _values[key] = value;

        internal object GetObject(string key) => _values.TryGetValue(key, out var value) ? value : null;

        /// <summary>Null when the key is missing or its value is not a string.</summary>
        public string GetString(string key) => GetObject(key) as string;

        public IParcelable GetParcelable(string key) => GetObject(key) as IParcelable;

        public IList GetParcelableArrayList(string key) => GetObject(key) as IList;
    }
}
