// Stand-in for the Facebook client library's JSON result types (the library is not served by
// any registry): an object whose fields read as dynamic members, and an array.
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace Facebook
{
    /// <summary>A JSON object of a graph answer; a missing field reads as null.</summary>
    public class JsonObject : DynamicObject, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public object this[string name]
        {
            get
            {
                object value;
                return fields.TryGetValue(name, out value) ? value : null;
            }
            set { fields[name] = value; }
        }

        public ICollection<string> Keys
        {
            get { return fields.Keys; }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return fields.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The JSON value as JsonObject / JsonArray / scalar.</summary>
        internal static object From(object value)
        {
            IDictionary<string, object> dictionary = value as IDictionary<string, object>;
            if (dictionary != null)
            {
                JsonObject json = new JsonObject();
                foreach (KeyValuePair<string, object> field in dictionary)
                    json[field.Key] = From(field.Value);
                return json;
            }
            if (value is IList && !(value is string))
            {
                JsonArray array = new JsonArray();
                foreach (object item in (IList)value)
                    array.Add(From(item));
                return array;
            }
            return value;
        }
    }

    /// <summary>A JSON array of a graph answer.</summary>
    public class JsonArray : List<object>
    {
    }
}
