// Stand-in for the management console SDK: the scope tree and result list nodes.
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    [Flags]
    public enum StandardVerbs
    {
        None = 0,
        Delete = 1,
        Print = 2,
        Properties = 4,
        Refresh = 8
    }

    public abstract class Node
    {
        public string DisplayName { get; set; }
        public int ImageIndex { get; set; }
        public object Tag { get; set; }
    }

    public class ResultNode : Node
    {
        public ResultNode()
        {
            SubItemDisplayNames = new Collection<string>();
        }

        public Collection<string> SubItemDisplayNames { get; private set; }
    }

    public class ScopeNode : Node
    {
        public ScopeNode() : this(false)
        {
        }

        public ScopeNode(bool hideExpandIcon)
        {
            Children = new ScopeNodeCollection(this);
            ViewDescriptions = new ViewDescriptionCollection();
            ActionsPaneItems = new ActionsPaneItemCollection();
        }

        public int SelectedImageIndex { get; set; }
        public ScopeNode Parent { get; internal set; }
        public ScopeNodeCollection Children { get; private set; }
        public ViewDescriptionCollection ViewDescriptions { get; private set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
        public StandardVerbs EnabledStandardVerbs { get; set; }

        public SnapIn SnapIn
        {
            get { return SnapIn.Current; }
        }

        protected internal virtual void OnAction(Action action, AsyncStatus status)
        {
        }

        protected internal virtual void OnRefresh(AsyncStatus status)
        {
        }
    }

    /// <summary>A node's children, in the order they were added.</summary>
    public class ScopeNodeCollection : CollectionBase
    {
        private readonly ScopeNode _owner;

        internal ScopeNodeCollection(ScopeNode owner)
        {
            _owner = owner;
        }

        public ScopeNode this[int index]
        {
            get { return (ScopeNode)List[index]; }
        }

        public void Add(ScopeNode node)
        {
            List.Add(node);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            ((ScopeNode)value).Parent = _owner;
        }

        protected override void OnClear()
        {
            foreach (ScopeNode node in List)
                node.Parent = null;
        }
    }

    public class ResultNodeCollection : Collection<ResultNode>
    {
    }

    public class AsyncStatus
    {
        internal AsyncStatus()
        {
        }
    }

    public class SyncStatus
    {
        internal SyncStatus()
        {
        }
    }
}
