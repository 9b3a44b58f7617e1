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

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            if (other != null)
            {
                foreach (var pair in other._values) _values[pair.Key] = pair.Value;
            }
        }

        public int Size() => _values.Count;

        public bool IsEmpty => _values.Count == 0;

        public ICollection<string> KeySet() => new List<string>(_values.Keys);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void Remove(string key) => _values.Remove(key);

        public void PutString(string key, string value) => _values[key] = value;

        public void PutInt(string key, int value) => _values[key] = value;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public void PutParcelable(string key, IParcelable value) => _values[key] = value;

        public void PutParcelableArrayList(string key, IList<IParcelable> value) => _values[key] = new List<IParcelable>(value);

        public void PutStringArrayList(string key, IList<string> value) => _values[key] = new List<string>(value);

        internal void PutObject(string key, object value) => _values[key] = value;

        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) ? value as Java.Lang.Object : null;

        internal object GetObject(string key) => _values.TryGetValue(key, out var value) ? value : null;

        /// <summary>Null when the key is missing or its value is not a string.</summary>
        public string GetString(string key) => GetObject(key) as string;

        public string GetString(string key, string defaultValue) => GetObject(key) as string ?? defaultValue;

        public int GetInt(string key, int defaultValue = 0) => GetObject(key) is int value ? value : defaultValue;

        public bool GetBoolean(string key, bool defaultValue = false) => GetObject(key) is bool value ? value : defaultValue;

        public IParcelable GetParcelable(string key) => GetObject(key) as IParcelable;

        public IList GetParcelableArrayList(string key) => GetObject(key) as IList;

        public IList<string> GetStringArrayList(string key) => GetObject(key) as IList<string>;
    }
}
