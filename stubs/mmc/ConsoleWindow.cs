// Stand-in for the management console's window (the host program is not on these machines): the
// scope tree, the result pane, the actions pane and the standard verbs of a snap-in, all driven
// through ConsoleHost, as the console drives a snap-in. Usage: mono mmc.exe path/to/SnapIn.dll
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;
using View = System.Windows.Forms.View;

namespace Mmc
{
    /// <summary>
    /// Lays out a Windows Forms window with the scope tree on the left, the result pane
    /// (description bar, message label and list) in the middle and an actions strip on the right.
    /// Every user act goes through Run, which calls the host, shows any exception in a message box
    /// and then calls Sync. Sync rebuilds the tree from the root and refills the list from the
    /// host's current view, keeping expanded nodes and the chosen list mode, then rebuilds the
    /// actions. The _syncing flag stops selection changes made during a rebuild from being sent
    /// back to the host.
    /// </summary>
    public class ConsoleWindow : Form
    {
        private readonly ConsoleHost _host;
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, FullRowSelect = true, HideSelection = false };
        private readonly Label _descriptionBar = new Label { Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.ControlLight };
        private readonly Label _message = new Label { Dock = DockStyle.Fill, Padding = new Padding(12), Visible = false };
        private readonly ToolStrip _actions = new ToolStrip { Dock = DockStyle.Right, LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow, AutoSize = false, Width = 200, GripStyle = ToolStripGripStyle.Hidden };
        private readonly ToolStripMenuItem _viewMenu = new ToolStripMenuItem("&View");
        private readonly HashSet<ScopeNode> _expanded = new HashSet<ScopeNode>();
        private Microsoft.ManagementConsole.View _shownView;
        private bool _syncing;

        public ConsoleWindow(ConsoleHost host, string title)
        {
            _host = host;
            Text = title;
            Size = new Size(1000, 600);
            _host.Owner = this;
            ImageList small = Images(host.SnapIn.SmallImages, 16), large = Images(host.SnapIn.LargeImages, 32);
            _tree.ImageList = small;
            _list.SmallImageList = small;
            _list.LargeImageList = large;
            foreach (View mode in new[] { View.LargeIcon, View.SmallIcon, View.List, View.Details })
            {
                View chosen = mode;
                _viewMenu.DropDownItems.Add(mode.ToString(), null, delegate { _list.View = chosen; });
            }
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(_viewMenu);
            Panel result = new Panel { Dock = DockStyle.Fill };
            result.Controls.Add(_list);
            result.Controls.Add(_message);
            result.Controls.Add(_descriptionBar);
            Controls.Add(result);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(_tree);
            Controls.Add(_actions);
            Controls.Add(menu);
            MainMenuStrip = menu;
            _tree.AfterSelect += delegate { if (!_syncing) Run(() => _host.Select((ScopeNode)_tree.SelectedNode.Tag)); };
            _tree.AfterExpand += (s, e) => _expanded.Add((ScopeNode)e.Node.Tag);
            _tree.AfterCollapse += (s, e) => _expanded.Remove((ScopeNode)e.Node.Tag);
            _list.SelectedIndexChanged += delegate { if (!_syncing) Run(SelectResults, false); };
            _list.DoubleClick += delegate { ScopeNode node = _list.SelectedItems.Count == 1 ? _list.SelectedItems[0].Tag as ScopeNode : null; if (node != null) Run(() => _host.Select(node)); };
            Shown += delegate { Run(() => _host.Select(_host.SnapIn.RootNode)); };
        }

        private static ImageList Images(SnapInImageList images, int size)
        {
            ImageList list = new ImageList { ImageSize = new Size(size, size), ColorDepth = ColorDepth.Depth32Bit, TransparentColor = images.TransparentColor };
            foreach (Image image in images.Images)
                list.Images.Add(image);
            return list;
        }

        /// <summary>Runs a call into the snap-in, shows what it throws, then shows the console's new state.</summary>
        private void Run(System.Action call, bool resultsChanged = true)
        {
            try
            {
                call();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The snap-in failed: " + (ex is TargetInvocationException ? ex.InnerException : ex).Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Sync(resultsChanged);
        }

        private void SelectResults()
        {
            if (_host.View != null)
                _host.SelectResults(_list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).OfType<ResultNode>().ToArray());
        }

        private void Sync(bool resultsChanged)
        {
            _syncing = true;
            if (resultsChanged)
            {
                SyncTree();
                SyncResults();
            }
            SyncActions();
            _syncing = false;
        }

        private void SyncTree()
        {
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            _tree.Nodes.Add(TreeNodeOf(_host.SnapIn.RootNode));
            _tree.EndUpdate();
        }

        private TreeNode TreeNodeOf(ScopeNode node)
        {
            TreeNode treeNode = new TreeNode(node.DisplayName, node.ImageIndex, node.SelectedImageIndex) { Tag = node };
            foreach (ScopeNode child in node.Children)
                treeNode.Nodes.Add(TreeNodeOf(child));
            if (_expanded.Contains(node) || node == _host.SnapIn.RootNode)
                treeNode.Expand();
            if (node == _host.SelectedNode)
                _tree.SelectedNode = treeNode;
            return treeNode;
        }

        private void SyncResults()
        {
            MessageViewDescription message = _host.ViewDescription as MessageViewDescription;
            MmcListView view = _host.View as MmcListView;
            _message.Visible = message != null;
            _message.Text = message == null ? "" : message.Title + Environment.NewLine + Environment.NewLine + message.BodyText;
            _list.Visible = view != null;
            _descriptionBar.Text = _host.View == null ? "" : _host.View.DescriptionBarText;
            MmcListViewOptions options = view == null ? MmcListViewOptions.None : ((MmcListViewDescription)_host.ViewDescription).Options;
            _viewMenu.Enabled = view != null && (options & MmcListViewOptions.AllowUserInitiatedModeChanges) != 0;
            _list.BeginUpdate();
            _list.Clear();
            if (view != null)
            {
                _list.MultiSelect = (options & MmcListViewOptions.SingleSelect) == 0;
                // The view's own mode when it is first shown; after that the mode the user chose stays.
                if (view != _shownView)
                    _list.View = view.Mode == MmcListViewMode.Report ? View.Details : view.Mode == MmcListViewMode.List ? View.List
                        : view.Mode == MmcListViewMode.SmallIcon ? View.SmallIcon : View.LargeIcon;
                foreach (MmcListViewColumn column in view.Columns)
                    _list.Columns.Add(column.Title, column.Width);
                if ((options & MmcListViewOptions.ExcludeScopeNodes) == 0)
                    foreach (ScopeNode child in _host.SelectedNode.Children)
                        _list.Items.Add(new ListViewItem(child.DisplayName, child.ImageIndex) { Tag = child });
                foreach (ResultNode node in view.ResultNodes)
                {
                    ListViewItem item = new ListViewItem(new[] { node.DisplayName }.Concat(node.SubItemDisplayNames).ToArray(), node.ImageIndex) { Tag = node };
                    _list.Items.Add(item);
                    item.Selected = view.SelectedNodes.Contains(node);
                }
            }
            _list.EndUpdate();
            _shownView = view;
            if (view != null && view.SelectedNodes.Any(n => !view.ResultNodes.Contains(n)))
                SelectResults();
        }

        /// <summary>The actions of the node, its view and the selection, then the verbs they enable.</summary>
        private void SyncActions()
        {
            _actions.Items.Clear();
            if (_host.SelectedNode == null)
                return;
            AddActions(_host.SelectedNode.DisplayName, _host.SelectedNode.ActionsPaneItems);
            if (_host.View != null)
            {
                AddActions(null, _host.View.ActionsPaneItems);
                AddActions(null, _host.View.ModeActionsPaneItems);
                AddActions("Selected Items", _host.SelectionActions);
            }
            StandardVerbs verbs = _host.EnabledVerbs;
            AddVerb(verbs, StandardVerbs.Delete, () => _host.Delete());
            AddVerb(verbs, StandardVerbs.Refresh, () => _host.Refresh());
            AddVerb(verbs, StandardVerbs.Properties, ShowProperties);
        }

        private void AddActions(string heading, ActionsPaneItemCollection items)
        {
            if (heading != null && (items.Count > 0 || _actions.Items.Count == 0))
                _actions.Items.Add(new ToolStripLabel(heading) { Font = new Font(Font, FontStyle.Bold) });
            foreach (ActionsPaneExtendedItem item in items)
                _actions.Items.Add(ItemOf(item, false));
        }

        private ToolStripItem ItemOf(ActionsPaneExtendedItem item, bool inMenu)
        {
            Image image = item.ImageIndex >= 0 && item.ImageIndex < _tree.ImageList.Images.Count ? _tree.ImageList.Images[item.ImageIndex] : null;
            ActionGroup group = item as ActionGroup;
            if (group == null)
            {
                Action action = (Action)item;
                EventHandler click = delegate { Run(() => _host.Invoke(action)); };
                return inMenu ? (ToolStripItem)new ToolStripMenuItem(item.DisplayName, image, click) : new ToolStripButton(item.DisplayName, image, click);
            }
            ToolStripDropDownItem menu = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem(item.DisplayName, image) : new ToolStripDropDownButton(item.DisplayName, image);
            foreach (ActionsPaneExtendedItem inner in group.Items)
                menu.DropDownItems.Add(ItemOf(inner, true));
            menu.ToolTipText = item.Description;
            return menu;
        }

        private void AddVerb(StandardVerbs verbs, StandardVerbs verb, System.Action call)
        {
            if ((verbs & verb) == verb)
                _actions.Items.Add(new ToolStripButton(verb.ToString(), null, delegate { Run(call); }));
        }

        /// <summary>The Properties verb: the property sheet with OK, Cancel and Apply.</summary>
        private void ShowProperties()
        {
            PropertySheet sheet = _host.Properties();
            if (sheet == null)
                return;
            using (Form form = new Form { Text = "Properties", StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ClientSize = new Size(420, 220) })
            {
                TabControl tabs = new TabControl { Location = new Point(6, 6), Size = new Size(408, 170) };
                foreach (PropertyPage page in sheet.Pages)
                {
                    TabPage tab = new TabPage(page.Title);
                    tab.Controls.Add(page.Control);
                    tabs.TabPages.Add(tab);
                }
                Button ok = new Button { Text = "OK", Location = new Point(176, 186) }, cancel = new Button { Text = "Cancel", Location = new Point(256, 186) }, apply = new Button { Text = "&Apply", Location = new Point(336, 186) };
                ok.Click += delegate { if (_host.Ok(sheet)) form.DialogResult = DialogResult.OK; };
                cancel.Click += delegate { if (_host.Cancel(sheet)) form.DialogResult = DialogResult.Cancel; };
                apply.Click += delegate { _host.Apply(sheet); };
                form.Controls.AddRange(new Control[] { tabs, ok, cancel, apply });
                form.ShowDialog(this);
                foreach (PropertyPage page in sheet.Pages)
                    page.Control.Parent = null;
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            ConsoleHost host = ConsoleHost.Load(args[0]);
            SnapInSettingsAttribute settings = (SnapInSettingsAttribute)host.SnapIn.GetType().GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0];
            Application.Run(new ConsoleWindow(host, settings.DisplayName));
        }
    }
}
