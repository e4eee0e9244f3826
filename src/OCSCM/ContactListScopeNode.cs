/*
 * Contact-list scope node in an MMC snap-in. It offers actions to add a group node or open a
 * search form, and on refresh it rebuilds one child node per group returned by
 * ContactManagerProxy. Each group child is an ActionGroupScopeNode shown through a GrouptListView,
 * configured the same way on the new-group and refresh paths.
 */
using System;
using System.Collections.Generic;
using Microsoft.ManagementConsole;
using System.Collections;
using ContactManager;


namespace OCSCM
{
    public class ContactListScopeNode : ScopeNode
    {
        /// <summary>
        /// The last argument of each action is its tag, and OnAction switches on these strings, so
        /// the two must match.
        /// </summary>
        public ContactListScopeNode()
        {
            this.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("New Group", 
                "new group in ContactList",
                2, "NewGroup"));

            this.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Search",
                "Search for OCSUser in Contact List",
                8, "Search"));

            this.EnabledStandardVerbs = StandardVerbs.Print;
        }
        /// <summary>
        /// New Group adds a child node only when the dialog returns OK, naming it with the text
        /// entered in the form. A tag with no matching case does nothing.
        /// </summary>
        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            switch ((string)action.Tag)
            {
                case "NewGroup":
                    {
                        OCSCM.PL.NewGroupForm newGroup = new OCSCM.PL.NewGroupForm();
                        if (SnapIn.Console.ShowDialog(newGroup) == System.Windows.Forms.DialogResult.OK)
                        {
                                ActionGroupScopeNode scope = new ActionGroupScopeNode();
                                scope.DisplayName = newGroup.GroupName;
                                scope.ImageIndex = 2;
                                scope.SelectedImageIndex = 2;
                                scope.Tag = 0;


                                MmcListViewDescription view = new MmcListViewDescription();
                                view.DisplayName = "Group (MmcListView)";
                                view.ViewType = typeof(GrouptListView);
                                // Single-select as on the refresh path, since the group view's
                                // actions work on one node.
                                view.Options = MmcListViewOptions.ExcludeScopeNodes | MmcListViewOptions.SingleSelect |
                                    MmcListViewOptions.UsePageSetup;
                                scope.ViewDescriptions.Add(view);
                                this.Children.Add(scope);

                                CM.Show("'" + newGroup.GroupName + "' is created successfully");
                        }
                    }
                    break;
                case "Search":
                    {
                        // The search form is given this node.
                        OCSCM.PL.Search searchForm = new OCSCM.PL.Search(this);
                        this.SnapIn.Console.ShowDialog(searchForm);
                    }
                    break;
            }
        }
        #region ScopeNode Stuff
        /// <summary>
        /// Children are cleared before the domain check, so a failed ValidateDomain leaves the node
        /// with no group children. A null or empty group list shows a message instead of adding
        /// nodes.
        /// </summary>
        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);

            ContactManager.ContactManagerProxy proxy = new ContactManager.ContactManagerProxy();
            this.Children.Clear();

            if (proxy.ValidateDomain() == false) return;

            // A second proxy is created for this call; the one above is used only for the domain
            // check.
            System.Collections.Generic.List<ContactManager.OCSGroup> groups = new ContactManager.ContactManagerProxy().GetContactListGroups();

            if (groups != null && groups.Count > 0)
            {
                foreach (ContactManager.OCSGroup group in groups)
                {
                    ActionGroupScopeNode scope = new ActionGroupScopeNode();
                    scope.DisplayName = group.Name;
                    scope.ImageIndex = 2;
                    scope.SelectedImageIndex = 2;
                    scope.Tag = 0;


                    MmcListViewDescription view = new MmcListViewDescription();
                    view.DisplayName = "Group (MmcListView)";
                    view.ViewType = typeof(GrouptListView);
                    view.Options = MmcListViewOptions.ExcludeScopeNodes | MmcListViewOptions.SingleSelect |
                        MmcListViewOptions.UsePageSetup ;
                    scope.ViewDescriptions.Add(view);
                    this.Children.Add(scope);
                }
            }
            else
            {
                ContactManager.CM.Show("Contact List is Empty");
            }
        }
        #endregion // ScopeNode Stuff
    }
}
