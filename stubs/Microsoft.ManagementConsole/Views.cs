// Stand-in for the management console SDK: the result pane's views and their descriptions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }
    }

    public class ViewDescriptionCollection : Collection<ViewDescription>
    {
    }

    [Flags]
    public enum MmcListViewOptions
    {
        None = 0,
        SingleSelect = 1,
        ExcludeScopeNodes = 2,
        AllowUserInitiatedModeChanges = 4,
        UsePageSetup = 8
    }

    public class MmcListViewDescription : ViewDescription
    {
        public Type ViewType { get; set; }
        public MmcListViewOptions Options { get; set; }
    }

    public enum MessageViewIcon
    {
        None,
        Error,
        Warning,
        Information
    }

    public class MessageViewDescription : ViewDescription
    {
        public string Title { get; set; }
        public string BodyText { get; set; }
        public MessageViewIcon IconId { get; set; }
    }

    public enum MmcListViewMode
    {
        Report,
        List,
        SmallIcon,
        LargeIcon,
        Icon
    }

    public class MmcListViewColumn
    {
        public MmcListViewColumn() : this("", 100)
        {
        }

        public MmcListViewColumn(string title, int width)
        {
            Title = title;
            Width = width;
        }

        public string Title { get; set; }
        public int Width { get; private set; }

        public void SetWidth(int width)
        {
            Width = width;
        }
    }

    /// <summary>What the selected result nodes offer: their actions and standard verbs.</summary>
    public class SelectionData
    {
        internal SelectionData()
        {
            ActionsPaneItems = new ActionsPaneItemCollection();
        }

        public StandardVerbs EnabledStandardVerbs { get; set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
        internal object SelectionObject { get; private set; }

        public void Update(object selectionObject, bool multiSelection, object helpTopic, object sharedData)
        {
            SelectionObject = selectionObject;
        }

        public void Clear()
        {
            SelectionObject = null;
            ActionsPaneItems.Clear();
        }

        public void BeginUpdates()
        {
        }

        public void EndUpdates()
        {
        }
    }

    public abstract class View
    {
        protected View()
        {
            ActionsPaneItems = new ActionsPaneItemCollection();
            ModeActionsPaneItems = new ActionsPaneItemCollection();
            SelectionData = new SelectionData();
            SelectedNodes = new List<Node>();
        }

        public ScopeNode ScopeNode { get; internal set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
        public ActionsPaneItemCollection ModeActionsPaneItems { get; private set; }
        public SelectionData SelectionData { get; private set; }
        public List<Node> SelectedNodes { get; internal set; }
        public string DescriptionBarText { get; set; }

        public SnapIn SnapIn
        {
            get { return SnapIn.Current; }
        }

        protected internal virtual void OnInitialize(AsyncStatus status)
        {
        }

        protected internal virtual void OnShow()
        {
        }

        protected internal virtual void OnSelectionChanged(SyncStatus status)
        {
        }

        protected internal virtual void OnAction(Action action, AsyncStatus status)
        {
        }

        protected internal virtual void OnModeAction(Action action, AsyncStatus status)
        {
        }

        protected internal virtual void OnSelectionAction(Action action, AsyncStatus status)
        {
        }

        protected internal virtual void OnDelete(SyncStatus status)
        {
        }

        protected internal virtual void OnRefresh(AsyncStatus status)
        {
        }

        protected internal virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
        }
    }

    public class MmcListView : View
    {
        public MmcListView()
        {
            Columns = new Collection<MmcListViewColumn>();
            Columns.Add(new MmcListViewColumn());
            ResultNodes = new ResultNodeCollection();
        }

        public Collection<MmcListViewColumn> Columns { get; private set; }
        public MmcListViewMode Mode { get; set; }
        public ResultNodeCollection ResultNodes { get; private set; }
    }
}
