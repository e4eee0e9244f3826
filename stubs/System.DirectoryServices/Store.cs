// Stand-in for the directory behind System.DirectoryServices (Active Directory through ADSI), which is
// not on these machines: the whole directory lives in one text file, one entry a block ("dn:" then
// "attribute: value" lines). The file is named by OCSCM_DIRECTORY (default: directory.txt beside this
// assembly); a missing file is made from directory-seed.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace System.DirectoryServices
{
    internal class Entry
    {
        public Dn Dn;
        public Dictionary<string, List<object>> Attributes = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The stored attributes and those every entry shows: name, cn, distinguishedName.</summary>
        public Dictionary<string, List<object>> View()
        {
            // Only name, cn and distinguishedName are made up from the DN. Attributes that Active
            // Directory keeps on every object, such as objectGUID, appear only if the file stores
            // them.
            Dictionary<string, List<object>> view = new Dictionary<string, List<object>>(Attributes, StringComparer.OrdinalIgnoreCase);
            view["name"] = new List<object> { Dn.Value };
            if (Dn.Type.Equals("CN", StringComparison.OrdinalIgnoreCase))
                view["cn"] = new List<object> { Dn.Value };
            view["distinguishedName"] = new List<object> { Dn.Text };
            return view;
        }
    }

    internal static class Store
    {
        internal const int ServerDown = -2147016646, NoSuchObject = -2147016656, InvalidDn = -2147016654,
            NotLdapPath = -2147463168, NotLeaf = -2147016683, AlreadyExists = -2147019886;

        /// <summary>
        /// pwdLastSet comes back as int here, while Active Directory stores it as a 64-bit large
        /// integer, which search results give as long. Any attribute not in these lists comes back
        /// as a string, whatever its schema syntax.
        /// </summary>
        private static readonly string[] IntAttributes = { "userAccountControl", "pwdLastSet", "msRTCSIP-OptionFlags" };
        private static readonly string[] BoolAttributes = { "msRTCSIP-UserEnabled" };

        private static List<Entry> _entries;
        private static string _path;
        private static DateTime _stamp;

        private static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("OCSCM_DIRECTORY");
                return string.IsNullOrEmpty(path) ? Path.Combine(Folder, "directory.txt") : path;
            }
        }

        private static string Folder
        {
            get { return Path.GetDirectoryName(typeof(Store).Assembly.Location); }
        }

        /// <summary>The entries in creation order, read again whenever the file changed.</summary>
        public static List<Entry> Entries
        {
            get
            {
                string path = FilePath;
                try
                {
                    if (!File.Exists(path))
                        File.Copy(Path.Combine(Folder, "directory-seed.txt"), path);
                    if (_entries == null || path != _path || File.GetLastWriteTimeUtc(path) != _stamp)
                    {
                        _entries = Parse(File.ReadAllLines(path));
                        _path = path;
                        _stamp = File.GetLastWriteTimeUtc(path);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    _entries = null;
                    throw new COMException("The server is not operational.", ServerDown);
                }
                return _entries;
            }
        }

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (Entry entry in _entries)
            {
                text.Append("dn: ").Append(entry.Dn.Text).Append('\n');
                foreach (KeyValuePair<string, List<object>> attribute in entry.Attributes)
                    foreach (object value in attribute.Value)
                        text.Append(attribute.Key).Append(": ").Append(value).Append('\n');
                text.Append('\n');
            }
            try
            {
                File.WriteAllText(_path, text.ToString());
                _stamp = File.GetLastWriteTimeUtc(_path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                _entries = null;
                throw new COMException("The server is not operational.", ServerDown);
            }
        }

        private static List<Entry> Parse(string[] lines)
        {
            List<Entry> entries = new List<Entry>();
            Entry entry = null;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(": ", StringComparison.Ordinal);
                if (colon < 0)
                    continue;
                string name = line.Substring(0, colon), value = line.Substring(colon + 2);
                if (name == "dn")
                    entries.Add(entry = new Entry { Dn = Dn.Parse(value) });
                else
                    Add(entry.Attributes, name, Typed(name, value));
            }
            return entries;
        }

        /// <summary>Integer and Boolean attributes are read back with their own types.</summary>
        private static object Typed(string name, string value)
        {
            if (IntAttributes.Contains(name, StringComparer.OrdinalIgnoreCase))
                return int.Parse(value);
            if (BoolAttributes.Contains(name, StringComparer.OrdinalIgnoreCase))
                return bool.Parse(value);
            return value;
        }

        public static void Add(Dictionary<string, List<object>> attributes, string name, object value)
        {
            List<object> values;
            if (!attributes.TryGetValue(name, out values))
                attributes[name] = values = new List<object>();
            values.Add(value);
        }

        public static Entry Find(Dn dn)
        {
            return Entries.FirstOrDefault(e => e.Dn.Key == dn.Key);
        }

        public static Entry Get(Dn dn)
        {
            Entry entry = Find(dn);
            if (entry == null)
                throw new COMException("There is no such object on the server.", NoSuchObject);
            return entry;
        }

        public static IEnumerable<Entry> Children(Entry parent)
        {
            return Entries.Where(e => e.Dn.ParentKey == parent.Dn.Key);
        }

        /// <summary>The entry and everything under it, each parent before its children.</summary>
        public static IEnumerable<Entry> Subtree(Entry root)
        {
            yield return root;
            foreach (Entry child in Children(root).ToList())
                foreach (Entry entry in Subtree(child))
                    yield return entry;
        }

        /// <summary>The domain naming context: the entry that has no parent in the file.</summary>
        public static Entry Domain
        {
            get { return Entries.First(e => Find(e.Dn.Parent) == null); }
        }
    }
}
