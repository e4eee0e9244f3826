// Stand-in for System.DirectoryServices (ADSI): the members the snap-in calls, over the file-backed
// directory in Store.cs. Failures come as the COM errors the directory reports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace System.DirectoryServices
{
    public class DirectoryEntry : IDisposable
    {
        private PropertyCollection _properties;
        private bool _isNew;
        private string _className;

        public DirectoryEntry()
        {
            Path = "";
        }

        public DirectoryEntry(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public string Name
        {
            get { return IsRootDse ? "RootDSE" : Dn.Rdn; }
        }

        private bool IsRootDse
        {
            get { return string.Equals(Path, "LDAP://RootDSE", StringComparison.OrdinalIgnoreCase); }
        }

        internal Dn Dn
        {
            get { return ParsePath(Path); }
        }

        internal static Dn ParsePath(string path)
        {
            if (path == null || !path.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase))
                throw new COMException("Unknown error (0x80005000)", Store.NotLdapPath);
            return Dn.Parse(path.Substring(7));
        }

        public PropertyCollection Properties
        {
            get
            {
                if (_properties == null)
                {
                    Dictionary<string, List<object>> values = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
                    if (IsRootDse)
                        Store.Add(values, "defaultNamingContext", Store.Domain.Dn.Text);
                    else if (!_isNew)
                        values = Store.Get(Dn).View();
                    _properties = new PropertyCollection(values);
                }
                return _properties;
            }
        }

        public DirectoryEntries Children
        {
            get { return new DirectoryEntries(this); }
        }

        public static bool Exists(string path)
        {
            return Store.Find(ParsePath(path)) != null;
        }

        /// <summary>Creates a new entry, or saves the attributes changed on an existing one.</summary>
        public void CommitChanges()
        {
            Dn dn = Dn;
            Entry entry;
            if (_isNew)
            {
                Store.Get(dn.Parent);
                if (Store.Find(dn) != null)
                    throw new DirectoryServicesCOMException("The object already exists.", Store.AlreadyExists, 8305);
                entry = new Entry { Dn = dn };
                foreach (string objectClass in _className == "user"
                    ? new[] { "top", "person", "organizationalPerson", "user" } : new[] { "top", _className })
                    Store.Add(entry.Attributes, "objectClass", objectClass);
            }
            else
                entry = Store.Get(dn);
            if (_properties != null)
            {
                foreach (string name in _properties.Changed)
                {
                    if (name.Equals("sAMAccountName", StringComparison.OrdinalIgnoreCase) && Store.Entries.Any(e => e != entry
                        && e.Attributes.ContainsKey(name) && e.Attributes[name].Any(v => _properties[name].Contains(v.ToString()))))
                        throw new DirectoryServicesCOMException("The account already exists.", -2147023580, 1316);
                    entry.Attributes.Remove(name);
                    if (_properties[name].Count > 0)
                        entry.Attributes[name] = _properties[name].Cast<object>().ToList();
                }
                _properties.Changed.Clear();
            }
            if (_isNew)
                Store.Entries.Add(entry);
            _isNew = false;
            Store.Save();
        }

        public void Close()
        {
            _properties = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>Removes the entry and everything under it.</summary>
        public void DeleteTree()
        {
            foreach (Entry entry in Store.Subtree(Store.Get(Dn)).ToList())
                Store.Entries.Remove(entry);
            Store.Save();
        }

        /// <summary>Moves the entry, with everything under it, under a new parent.</summary>
        public void MoveTo(DirectoryEntry newParent)
        {
            Entry entry = Store.Get(Dn);
            Dn parent = Store.Get(newParent.Dn).Dn;
            Dn target = entry.Dn.Under(parent);
            if (Store.Find(target) != null)
                throw new DirectoryServicesCOMException("The object already exists.", Store.AlreadyExists, 8305);
            foreach (Entry moved in Store.Subtree(entry).ToList())
                moved.Dn = Dn.Parse(moved.Dn.Text.Substring(0, moved.Dn.Text.Length - entry.Dn.Text.Length) + target.Text);
            Path = "LDAP://" + target.Text;
            Store.Save();
        }

        /// <summary>SetPassword, under the directory's default password rules; only a hash is kept.</summary>
        public object Invoke(string methodName, params object[] args)
        {
            Entry entry = Store.Get(Dn);
            if (methodName != "SetPassword")
                throw new TargetInvocationException(new COMException("Unknown name.", -2147352570));
            string password = (string)args[0];
            string account = entry.Attributes.ContainsKey("sAMAccountName") ? entry.Attributes["sAMAccountName"][0].ToString() : "";
            int kinds = new[] { @"\p{Lu}", @"\p{Ll}", @"\d", @"[^\p{L}\d]" }.Count(k => Text.RegularExpressions.Regex.IsMatch(password, k));
            if (password.Length < 7 || kinds < 3 || (account.Length > 2 && password.IndexOf(account, StringComparison.OrdinalIgnoreCase) >= 0))
                throw new TargetInvocationException(new COMException("The password does not meet the password policy requirements.", -2147022651));
            using (SHA256 sha = SHA256.Create())
                entry.Attributes["unicodePwd"] = new List<object> { Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password))) };
            Store.Save();
            return null;
        }

        internal static DirectoryEntry Create(DirectoryEntry parent, string rdn, string className)
        {
            Store.Get(parent.Dn);
            return new DirectoryEntry("LDAP://" + Dn.Parse(rdn).Rdn + "," + parent.Dn.Text) { _isNew = true, _className = className };
        }
    }

    public class DirectoryEntries
    {
        private readonly DirectoryEntry _parent;

        internal DirectoryEntries(DirectoryEntry parent)
        {
            _parent = parent;
        }

        public DirectoryEntry Add(string name, string schemaClassName)
        {
            return DirectoryEntry.Create(_parent, name, schemaClassName);
        }

        /// <summary>Removes a leaf; an entry that has children is refused, as the directory does.</summary>
        public void Remove(DirectoryEntry entry)
        {
            Entry child = Store.Get(entry.Dn);
            if (Store.Children(child).Any())
                throw new COMException("The operation can not be performed on a non-leaf object.", Store.NotLeaf);
            Store.Entries.Remove(child);
            Store.Save();
        }
    }

    /// <summary>An entry's attributes; an attribute it lacks gives an empty collection.</summary>
    public class PropertyCollection
    {
        private readonly Dictionary<string, PropertyValueCollection> _values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);
        internal readonly HashSet<string> Changed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal PropertyCollection(Dictionary<string, List<object>> values)
        {
            foreach (KeyValuePair<string, List<object>> value in values)
                _values[value.Key] = new PropertyValueCollection(this, value.Key, value.Value);
        }

        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                PropertyValueCollection values;
                if (!_values.TryGetValue(propertyName, out values))
                    _values[propertyName] = values = new PropertyValueCollection(this, propertyName, new List<object>());
                return values;
            }
        }
    }

    public class PropertyValueCollection : CollectionBase
    {
        private readonly PropertyCollection _owner;
        private readonly string _name;

        internal PropertyValueCollection(PropertyCollection owner, string name, IEnumerable<object> values)
        {
            _owner = owner;
            _name = name;
            foreach (object value in values)
                InnerList.Add(value);
        }

        public object this[int index]
        {
            get { return InnerList[index]; }
        }

        internal bool Contains(string value)
        {
            return InnerList.Cast<object>().Any(v => string.Equals(v.ToString(), value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>One value, an array of several, or null; a value set keeps its type.</summary>
        public object Value
        {
            get { return Count == 0 ? null : Count == 1 ? InnerList[0] : InnerList.ToArray(); }
            set
            {
                InnerList.Clear();
                if (value is object[])
                    InnerList.AddRange((object[])value);
                else if (value != null)
                    InnerList.Add(value);
                _owner.Changed.Add(_name);
            }
        }
    }

    public class DirectoryServicesCOMException : COMException
    {
        internal DirectoryServicesCOMException(string message, int errorCode, int extendedError) : base(message, errorCode)
        {
            ExtendedError = extendedError;
        }

        public int ExtendedError { get; private set; }
    }
}
