// Stand-in for the management console SDK: the items of the actions pane.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    public abstract class ActionsPaneExtendedItem
    {
        protected ActionsPaneExtendedItem(string displayName, string description, int imageIndex)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
        }

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public int ImageIndex { get; set; }
    }

    public class Action : ActionsPaneExtendedItem
    {
        public delegate void ActionEventHandler(object sender, ActionEventArgs e);

        public Action(string displayName, string description, int imageIndex, object tag)
            : base(displayName, description, imageIndex)
        {
            Tag = tag;
        }

        public object Tag { get; set; }

        public event ActionEventHandler Triggered;

        internal void RaiseTriggered()
        {
            if (Triggered != null)
                Triggered(this, new ActionEventArgs());
        }
    }

    /// <summary>A submenu of actions.</summary>
    public class ActionGroup : ActionsPaneExtendedItem
    {
        public ActionGroup(string displayName, string description, int imageIndex)
            : base(displayName, description, imageIndex)
        {
            Items = new ActionsPaneItemCollection();
        }

        public ActionsPaneItemCollection Items { get; private set; }
    }

    public class ActionsPaneItemCollection : Collection<ActionsPaneExtendedItem>
    {
        internal bool Holds(Action action)
        {
            foreach (ActionsPaneExtendedItem item in this)
            {
                ActionGroup group = item as ActionGroup;
                if (item == action || (group != null && group.Items.Holds(action)))
                    return true;
            }
            return false;
        }
    }

    public class ActionEventArgs : EventArgs
    {
    }
}
