// Stand-in for System.DirectoryServices (ADSI): searches over the file-backed directory in Store.cs.
// Subtree results start with the search base and go depth first, children in creation order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices
{
    public enum SearchScope
    {
        Base,
        OneLevel,
        Subtree
    }

    public class DirectorySearcher
    {
        private readonly DirectoryEntry _searchRoot;
        private readonly string _filter;

        public DirectorySearcher(DirectoryEntry searchRoot, string filter)
        {
            _searchRoot = searchRoot;
            _filter = filter;
            SearchScope = SearchScope.Subtree;
        }

        public SearchScope SearchScope { get; set; }

        public SearchResultCollection FindAll()
        {
            Func<Dictionary<string, List<object>>, bool> match = Filter.Parse(_filter);
            Entry root = Store.Get(_searchRoot.Dn);
            IEnumerable<Entry> scope = SearchScope == SearchScope.Base ? new[] { root }
                : SearchScope == SearchScope.OneLevel ? Store.Children(root) : Store.Subtree(root);
            return new SearchResultCollection(scope.Select(e => e.View()).Where(match)
                .Select(v => new SearchResult("LDAP://" + v["distinguishedName"][0], v)).ToList());
        }

        public SearchResult FindOne()
        {
            SearchResultCollection results = FindAll();
            return results.Count == 0 ? null : results[0];
        }
    }

    public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
    {
        internal SearchResultCollection(List<SearchResult> results)
        {
            InnerList.AddRange(results);
        }

        public SearchResult this[int index]
        {
            get { return (SearchResult)InnerList[index]; }
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas the real collection releases the unmanaged
        /// search handle it holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SearchResult
    {
        internal SearchResult(string path, Dictionary<string, List<object>> values)
        {
            Path = path;
            Properties = new ResultPropertyCollection(values);
        }

        public string Path { get; private set; }
        public ResultPropertyCollection Properties { get; private set; }

        public DirectoryEntry GetDirectoryEntry()
        {
            return new DirectoryEntry(Path);
        }
    }

    /// <summary>A result's attributes; an attribute it lacks gives an empty collection.</summary>
    public class ResultPropertyCollection
    {
        private readonly Dictionary<string, List<object>> _values;

        internal ResultPropertyCollection(Dictionary<string, List<object>> values)
        {
            _values = values;
        }

        public ResultPropertyValueCollection this[string name]
        {
            get
            {
                List<object> values;
                return new ResultPropertyValueCollection(_values.TryGetValue(name, out values) ? values : new List<object>());
            }
        }
    }

    public class ResultPropertyValueCollection : ReadOnlyCollectionBase
    {
        internal ResultPropertyValueCollection(List<object> values)
        {
            InnerList.AddRange(values);
        }

        public object this[int index]
        {
            get { return InnerList[index]; }
        }
    }
}
