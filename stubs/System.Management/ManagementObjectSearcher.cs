// Stand-in for Windows' WMI (System.Management), used where the program is built off Windows.
// It answers the program's WQL queries from the MOF file named by the environment variable
// WMI_REPOSITORY (see WmiRepository.cs).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementObject
    {
        readonly HashSet<string> selected;
        readonly IDictionary<string, object> values;

        internal ManagementObject(HashSet<string> selected, IDictionary<string, object> values)
        {
            this.selected = selected;
            this.values = values;
        }

        // As in WMI, a property outside the SELECT list is not found, and one the instance
        // doesn't set reads null.
        public object this[string propertyName]
        {
            get
            {
                if (!selected.Contains(propertyName)) throw new ManagementException("Not found");
                values.TryGetValue(propertyName, out object value);
                return value;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }

        public IEnumerator GetEnumerator() => objects.GetEnumerator();

        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        readonly string query;

        public ManagementObjectSearcher(string query) { this.query = query; }

        // Runs "SELECT p1, p2 FROM Class [WHERE P = literal OR P = literal ...]" against the
        // repository and returns the matching instances in file order.
        public ManagementObjectCollection Get()
        {
            var t = new WmiRepository.Tokens(WmiRepository.Tokenize(query), "query");
            var selected = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            t.Expect("SELECT");
            do selected.Add(t.Word()); while (t.Accept(","));
            t.Expect("FROM");
            string cls = t.Word();
            var conditions = new List<KeyValuePair<string, object>>();
            if (t.Accept("WHERE"))
            {
                do
                {
                    string prop = t.Word();
                    t.Expect("=");
                    conditions.Add(new KeyValuePair<string, object>(prop, t.Value()));
                } while (t.Accept("OR"));
            }
            t.ExpectEnd();

            var found = new List<ManagementObject>();
            foreach (var instance in WmiRepository.Load())
            {
                if (!string.Equals(instance.Key, cls, StringComparison.OrdinalIgnoreCase)) continue;
                if (conditions.Count > 0 && !conditions.Any(c => Matches(instance.Value, c.Key, c.Value))) continue;
                found.Add(new ManagementObject(selected, instance.Value));
            }
            return new ManagementObjectCollection(found);
        }

        static bool Matches(IDictionary<string, object> values, string prop, object literal)
        {
            values.TryGetValue(prop, out object value);
            if (value is string s && literal is string l) return string.Equals(s, l, StringComparison.OrdinalIgnoreCase);
            return Equals(value, literal);
        }

        public void Dispose() { }
    }
}
