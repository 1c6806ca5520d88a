using System;
using System.Collections.Generic;

namespace VALRELIO.Workflow.Common.Actions
{
    /// <summary>
    /// The parameters of an action, by key. A getter falls back to its default when the key is absent.
    /// </summary>
    public class ActionContext
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Set(string key, object value)
        {
            _values[key] = value;
        }

        public string GetString(string key, string defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value != null ? value.ToString() : defaultValue;
        }

        public int GetInt(string key, int defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value) : defaultValue;
        }

        public T GetT<T>(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? (T)value : default(T);
        }
    }
}
