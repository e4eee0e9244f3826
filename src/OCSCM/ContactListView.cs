/*
 * List view for the contact-list node. It sets up a single Group Name column and, each time it is
 * shown, rebuilds its scope node's group children from ContactManagerProxy the same way the node's
 * refresh does.
 */
using System;
using Microsoft.ManagementConsole;
using System.Collections;

namespace OCSCM
{
    class ContactListView : MmcListView
    {
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            this.Mode = MmcListViewMode.SmallIcon;
            this.Columns[0].Title = "Group Name";
            this.Columns[0].SetWidth(256);

            this.SelectionData.EnabledStandardVerbs = StandardVerbs.Print;
        }
        /// <summary>
        /// Children are cleared before ValidateDomain, so a failed check leaves the node empty, and
        /// a null or empty list shows a message instead. Because this runs on every show, the group
        /// nodes are recreated each time the view appears.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            ContactManager.ContactManagerProxy proxy = new ContactManager.ContactManagerProxy();
            ScopeNode.Children.Clear();

            if (proxy.ValidateDomain() == false) return;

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
                        MmcListViewOptions.UsePageSetup;
                    scope.ViewDescriptions.Add(view);
                    this.ScopeNode.Children.Add(scope);
                }
            }

            else
            {
                ContactManager.CM.Show("Contact List is Empty");
            }
        }

        /// <summary>
        /// With nothing selected, SelectionData is cleared so that nothing carries over from the
        /// previous selection; any other selection keeps what the base sets.
        /// </summary>
        protected override void OnSelectionChanged(SyncStatus status)
        {
            base.OnSelectionChanged(status);

            if (SelectedNodes.Count == 0)
            {
                SelectionData.Clear();
                return;
            }
        }
        /// <summary>
        /// This view handles no actions.
        /// </summary>
        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            

        }

    }
}
