/*
 * Keeps attribute values by name, and for each value set through a setter also records a text copy
 * in a second dictionary, so a caller can see what was changed after construction. IsNew is only
 * stored as it is given.
 */
using System;
using System.Collections.Generic;

namespace VALRELIO.Workflow.Common
{
    /// <summary>
    /// Named attribute values. A setter stores the value and marks it changed; a getter falls back to
    /// its default when the name is absent.
    /// </summary>
    public class AttributeObject
    {
        private readonly bool _isNew;
        private readonly Dictionary<string, object> _attributes = new Dictionary<string, object>();
        private readonly Dictionary<string, string> _changedAttributes = new Dictionary<string, string>();

        public AttributeObject(bool isNew)
        {
            _isNew = isNew;
        }

        public bool IsNew
        {
            get { return _isNew; }
        }

        /// <summary>
        /// Writing straight into this dictionary leaves ChangedAttributes untouched.
        /// </summary>
        public Dictionary<string, object> Attributes
        {
            get { return _attributes; }
        }

        public Dictionary<string, string> ChangedAttributes
        {
            get { return _changedAttributes; }
        }

        public object GetAttributeObject(string name)
        {
            object value;
            return _attributes.TryGetValue(name, out value) ? value : null;
        }

        public string GetStringAttribute(string name, string defaultValue)
        {
            object value;
            if (!_attributes.TryGetValue(name, out value)) return defaultValue;
            // A name that is present with a null value gives null, not the default; only an absent
            // name gives defaultValue.
            return value == null ? null : Convert.ToString(value);
        }

        public void SetStringAttribute(string name, string value)
        {
            _attributes[name] = value;
            _changedAttributes[name] = value;
        }

        public int GetIntAttribute(string name, int defaultValue)
        {
            object value;
            // Unlike the string getter, a stored null also gives the default; a value that is not
            // numeric makes Convert.ToInt32 throw.
            if (!_attributes.TryGetValue(name, out value) || value == null) return defaultValue;
            return Convert.ToInt32(value);
        }

        public void SetIntAttribute(string name, int value)
        {
            _attributes[name] = value;
            // The changed map holds text, so setting 5 records "5" there, while Attributes keeps
            // the int.
            _changedAttributes[name] = value.ToString();
        }
    }
}
