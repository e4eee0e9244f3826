// Stand-in for the management console SDK: the property sheet that the Properties verb opens.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    public class PropertySheet
    {
        internal PropertySheet(object selectionObject)
        {
            SelectionObject = selectionObject;
            Pages = new PropertyPageCollection();
        }

        public object SelectionObject { get; private set; }
        public PropertyPageCollection Pages { get; private set; }
    }

    public class PropertyPageCollection : Collection<PropertyPage>
    {
    }

    public class PropertyPage
    {
        public string Title { get; set; }
        public Control Control { get; set; }
        public PropertySheet ParentSheet { get; internal set; }
        public bool Dirty { get; set; }

        protected internal virtual void OnInitialize()
        {
        }

        protected internal virtual bool OnApply()
        {
            return true;
        }

        protected internal virtual bool OnOK()
        {
            return true;
        }

        protected internal virtual bool QueryCancel()
        {
            return true;
        }

        protected internal virtual void OnCancel()
        {
        }
    }
}
