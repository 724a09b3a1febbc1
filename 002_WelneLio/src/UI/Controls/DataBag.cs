using System;
using System.Collections.Generic;

namespace WelneLio.UI.Controls
{
    /// <summary>
    /// Values kept by one view-tree node, found by their type or by a name.
    /// </summary>
    public class DataBag
    {
        private readonly List<KeyValuePair<Type, object>> _typed = new List<KeyValuePair<Type, object>>();
        private readonly Dictionary<string, object> _named = new Dictionary<string, object>();

        /// <summary>
        /// Stores the value under its type T, replacing an earlier value of that type.
        /// </summary>
        public void SetValue<T>(T value)
        {
            _typed.RemoveAll(x => x.Key == typeof(T));
            _typed.Add(new KeyValuePair<Type, object>(typeof(T), value));
        }

        public void SetValue<T>(string name, T value)
        {
            _named[name] = value;
        }

        /// <summary>
        /// The value stored under T.
        /// </summary>
        public bool TryGetValue<T>(out T value)
        {
            foreach (var x in _typed)
            {
                if (x.Key == typeof(T))
                {
                    value = (T)x.Value;
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        public bool TryGetValue<T>(string name, out T value)
        {
            if (_named.TryGetValue(name, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
