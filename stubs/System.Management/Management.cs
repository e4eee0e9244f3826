// Stand-in for System.Management (WMI): the members the snap-in calls, serving the messaging server's
// classes from Server.cs. Queries are the WQL the snap-in writes: SELECT * or a property list FROM a
// class, with an optional WHERE property = 'value'.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private static readonly Regex Query = new Regex(@"^\s*SELECT\s+(?<select>\*|\w+(\s*,\s*\w+)*)\s+FROM\s+(?<class>\w+)"
            + @"(\s+WHERE\s+(?<open>\()?\s*(?<property>\w+)\s*=\s*'(?<value>(\\.|[^'\\])*)'\s*(?(open)\))\s*)?\s*$", RegexOptions.IgnoreCase);
        private readonly string _query;

        /// <summary>
        /// The scope argument is ignored. System.Management would connect to that WMI namespace,
        /// while here every class comes from Server.Instances.
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match query = Query.Match(_query);
            if (!query.Success)
                throw new ManagementException("Invalid query " + _query);
            string className = query.Groups["class"].Value, property = query.Groups["property"].Value;
            string value = Regex.Replace(query.Groups["value"].Value, @"\\(.)", "$1");
            string[] selected = query.Groups["select"].Value == "*" ? null : query.Groups["select"].Value.Split(',').Select(p => p.Trim()).ToArray();
            return new ManagementObjectCollection(Server.Instances(className)
                .Where(i => property.Length == 0 || (i.ContainsKey(property) && string.Equals(i[property].ToString(), value, StringComparison.OrdinalIgnoreCase)))
                .Select(i => new ManagementObject(className, i, selected)).ToList());
        }
    }

    public class ManagementObjectCollection : ReadOnlyCollectionBase, IDisposable
    {
        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            InnerList.AddRange(objects);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private readonly string _className;
        private readonly Dictionary<string, object> _values;
        private readonly string[] _selected;

        internal ManagementObject(string className, Dictionary<string, object> values, string[] selected)
        {
            _className = className;
            _values = values;
            _selected = selected;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                if ((_selected != null && !_selected.Contains(propertyName, StringComparer.OrdinalIgnoreCase)) || !_values.TryGetValue(propertyName, out value))
                    throw new ManagementException("Not found: " + propertyName);
                return value;
            }
            set { _values[propertyName] = value; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(_selected != null ? _selected.Length : _values.Keys.Count(k => !k.StartsWith("__"))); }
        }

        public void Put()
        {
            Server.Put(_className, _values);
        }

        /// <summary>
        /// The options are ignored here, so CreateOnly and UpdateOnly act as a plain Put. In WMI,
        /// CreateOnly fails when the instance already exists, and UpdateOnly fails when it does
        /// not.
        /// </summary>
        public void Put(PutOptions options)
        {
            Server.Put(_className, _values);
        }

        public void Delete()
        {
            Server.Delete(_className, _values);
        }
    }

    public class PropertyDataCollection
    {
        internal PropertyDataCollection(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    public class ManagementClass
    {
        private readonly string _className;

        public ManagementClass(string scope, string path, ObjectGetOptions options)
        {
            _className = path;
        }

        public ManagementObject CreateInstance()
        {
            return new ManagementObject(_className, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);
        }
    }

    public enum PutType
    {
        UpdateOnly,
        CreateOnly,
        UpdateOrCreate
    }

    public class PutOptions
    {
        public PutType Type { get; set; }
    }

    public class ObjectGetOptions
    {
    }

    public class ManagementException : SystemException
    {
        internal ManagementException(string message) : base(message)
        {
        }
    }
}
