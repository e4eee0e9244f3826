// Stand-in for the management console itself (the host's part, not an SDK type): it loads a snap-in
// and routes selections, actions and standard verbs to it as the console does. The console window
// (stubs/mmc) and the tests both drive a snap-in through this class.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    public class ConsoleHost
    {
        public ConsoleHost(Type snapInType)
        {
            SnapIn = (SnapIn)Activator.CreateInstance(snapInType, true);
        }

        /// <summary>Loads the snap-in class that an assembly marks with SnapInSettings; its folder serves its references.</summary>
        public static ConsoleHost Load(string assemblyPath)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(assemblyPath));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
            Type type = assembly.GetTypes().First(t => typeof(SnapIn).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(SnapInSettingsAttribute), false).Length > 0);
            return new ConsoleHost(type);
        }

        public SnapIn SnapIn { get; private set; }
        public ScopeNode SelectedNode { get; private set; }
        public ViewDescription ViewDescription { get; private set; }
        public View View { get; private set; }

        /// <summary>The window that the snap-in's dialogs are shown over.</summary>
        public IWin32Window Owner
        {
            get { return Advanced.Console.Owner; }
            set { Advanced.Console.Owner = value; }
        }

        /// <summary>Shows the node's first view: a list view is created, initialized and shown.</summary>
        public void Select(ScopeNode node)
        {
            SelectedNode = node;
            View = null;
            ViewDescription = node.ViewDescriptions.FirstOrDefault();
            MmcListViewDescription listDescription = ViewDescription as MmcListViewDescription;
            if (listDescription == null)
                return;
            View view = (View)Activator.CreateInstance(listDescription.ViewType, true);
            view.ScopeNode = node;
            View = view;
            view.OnInitialize(new AsyncStatus());
            view.OnShow();
        }

        /// <summary>Changes the result pane's selection.</summary>
        public void SelectResults(params Node[] nodes)
        {
            View.SelectedNodes = nodes.ToList();
            View.OnSelectionChanged(new SyncStatus());
        }

        private bool HasSelection
        {
            get { return View != null && View.SelectedNodes.Count > 0; }
        }

        public ActionsPaneItemCollection SelectionActions
        {
            get { return HasSelection ? View.SelectionData.ActionsPaneItems : new ActionsPaneItemCollection(); }
        }

        /// <summary>Runs an action where the console sends it: to the node, the view, its mode or the selection.</summary>
        public void Invoke(Action action)
        {
            AsyncStatus status = new AsyncStatus();
            System.Action<Action, AsyncStatus> target =
                SelectedNode.ActionsPaneItems.Holds(action) ? SelectedNode.OnAction
                : View == null ? null
                : View.ActionsPaneItems.Holds(action) ? View.OnAction
                : View.ModeActionsPaneItems.Holds(action) ? View.OnModeAction
                : SelectionActions.Holds(action) ? View.OnSelectionAction
                : (System.Action<Action, AsyncStatus>)null;
            if (target == null)
                throw new InvalidOperationException("The action is not offered here.");
            action.RaiseTriggered();
            target(action, status);
        }

        /// <summary>The standard verbs of the selection, or of the node when nothing is selected.</summary>
        public StandardVerbs EnabledVerbs
        {
            get { return HasSelection ? View.SelectionData.EnabledStandardVerbs : SelectedNode.EnabledStandardVerbs; }
        }

        private void CheckVerb(StandardVerbs verb)
        {
            if ((EnabledVerbs & verb) != verb)
                throw new InvalidOperationException("The " + verb + " verb is not offered here.");
        }

        public void Delete()
        {
            CheckVerb(StandardVerbs.Delete);
            View.OnDelete(new SyncStatus());
        }

        public void Refresh()
        {
            CheckVerb(StandardVerbs.Refresh);
            if (HasSelection)
                View.OnRefresh(new AsyncStatus());
            else
                SelectedNode.OnRefresh(new AsyncStatus());
        }

        /// <summary>Opens the selection's property sheet; null when the snap-in adds no page.</summary>
        public PropertySheet Properties()
        {
            CheckVerb(StandardVerbs.Properties);
            if (!HasSelection)
                return null;
            PropertySheet sheet = new PropertySheet(View.SelectionData.SelectionObject);
            View.OnAddPropertyPages(sheet.Pages);
            if (sheet.Pages.Count == 0)
                return null;
            foreach (PropertyPage page in sheet.Pages)
            {
                page.ParentSheet = sheet;
                page.OnInitialize();
            }
            return sheet;
        }

        public bool Apply(PropertySheet sheet)
        {
            return sheet.Pages.All(page => page.OnApply());
        }

        /// <summary>OK: true when every page accepts and the sheet may close.</summary>
        public bool Ok(PropertySheet sheet)
        {
            return sheet.Pages.All(page => page.OnOK());
        }

        /// <summary>Cancel: true when every page lets the sheet close.</summary>
        public bool Cancel(PropertySheet sheet)
        {
            if (!sheet.Pages.All(page => page.QueryCancel()))
                return false;
            foreach (PropertyPage page in sheet.Pages)
                page.OnCancel();
            return true;
        }
    }
}
