namespace OCSCM
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Action = Microsoft.ManagementConsole.Action;
    using ActionGroup = Microsoft.ManagementConsole.ActionGroup;
    using System.Windows.Forms;
    using Microsoft.ManagementConsole;
    using ContactManager;

    /// <summary>
    /// Result view for one contact-list group node; it lists the group's users and offers move,
    /// reassign and delete.
    /// </summary>
    public class GrouptListView : MmcListView
    {
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // Set the title of the first column.
            Columns[0].Title = "Name";
          
            // Set the width of the first column.
            Columns[0].SetWidth(250);
            // This second column shows each user's Sip value.
            Columns.Add(new MmcListViewColumn("Live Communication Address", 250));

            // Enable the delete verb for the selected nodes.
            SelectionData.EnabledStandardVerbs = StandardVerbs.Delete;
        }


        /// <summary>
        /// The Move to group is rebuilt from the sibling nodes on every selection, so new groups
        /// appear without reopening the view.
        /// </summary>
        protected override void OnSelectionChanged(SyncStatus status)
        {
            base.OnSelectionChanged(status);

            // With nothing selected, the selection data is cleared and no actions are offered.
            if (SelectedNodes.Count == 0)
            {
                SelectionData.Clear();
                return;
            }

            // Update the SelectionData object.
            SelectionData.Update(null, SelectedNodes.Count > 1, null, null);

            // add Reassign contacts action and move to which will move all selected   users from this group to the group they select
            SelectionData.ActionsPaneItems.Clear();
            Action reassign = new Action("Reassign contacts", "Reassign Contact list for OCSUser ", 10, "ReassignContacts");
            ActionGroup moveTo = new ActionGroup("Move to", " Move OCS user to another group", 11);
            foreach (ScopeNode scopeNode in ScopeNode.Parent.Children)
            {
                // Siblings are compared by display name, so the current group is left out of its
                // own Move to list.
                if (scopeNode.DisplayName != ScopeNode.DisplayName)
                    moveTo.Items.Add(new Action(scopeNode.DisplayName,"Move OCS user",-1, "GroupName"));

            }
            SelectionData.ActionsPaneItems.Add(moveTo);
            SelectionData.ActionsPaneItems.Add(reassign);
        }


        /// <summary>
        /// The actions work only on the first selected node; the group view is single-select.
        /// </summary>
        protected override void  OnSelectionAction(Action action, AsyncStatus status)
        {
            ContactManagerProxy cmp = new ContactManagerProxy();
            switch ((string)(action.Tag))
            {
                case "GroupName":

                    //check valid active directory
                    if (!cmp.ValidateDomain())
                        return;
                    //check valid OCS server
                    if (!cmp.ValidateOCSServer())
                        return;


                    //Get  current OCS user node
                    ResultNode resultNode = (ResultNode) SelectedNodes[0];

                    //get the new group that the OCS which select to move OCS user to it
                    string newGroupName = action.DisplayName;

                    //Get the correct group name
                    string groupName = ScopeNode.DisplayName;

                    //Get the selected ocs user display name
                    string ocsUser = resultNode.DisplayName;
                    
                    //move selected user to the new selected group
                    if (!(new ContactManagerProxy().MoveOCSUser(ocsUser, groupName, newGroupName)))
                        return;

                    // Remove node from result pane
                    ResultNodes.Remove(resultNode);

                    //Notify user that the ocs user is moved to the new group
                    ContactManager.CM.Show("' " + ocsUser + " ' is moved to ' " + newGroupName + " ' successfully.");

                    // The node is removed only after MoveOCSUser succeeds, so a failed move leaves
                    // the list as it was.
                    break;
                // Reassigning deletes the user's contacts and groups before the group's list is
                // assigned again, so the user is left with no contacts if the assignment fails.
                case "ReassignContacts":


                    //check valid active directory
                    if (!cmp.ValidateDomain())
                        return;
                    //check valid OCS server
                    if (!cmp.ValidateOCSServer())
                        return;

                    //Ask for confirmation if user will re-assign this  OCSuser to this group or not as it will reset the contact list to the assigned configuration to this group
                    if (ContactManager.CM.Show("Are you sure you want to re-assign contactlist to this OCS User", MessageBoxIcon.Question, MessageBoxButtons.YesNo,MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                       return;
                   
                    //Get the OCS user name
                    string ocsname = SelectedNodes[0].DisplayName;



                    // Stops with no message when the user details or instance ID cannot be found.
                    ContactManager.OCSUser userDetails = cmp.GetUserDetails(ocsname);
                    if (userDetails == null)
                        return;
                    // get ocs user id 
                    string userInstanceID = cmp.GetUserInstanceID(userDetails.Sip);
                        if(userInstanceID==null)
                            return;
                    // Delete current ocs user contact list and grouplist
                    if(!cmp.DeleteOCSUserContacts(userInstanceID))
                        return;
                    // Groups are deleted after contacts and before the new list is assigned. Each
                    // step stops the chain if it fails.
                    if(!cmp.DeleteOCSUserGroups(userInstanceID))
                        return;

                    //reassign contactlist for the OCS user
                    if (!cmp.AssignContactListToOCSUser(ocsname))
                        return;
                    ContactManager.CM.Show("Contacts List is re-assigned to ' " + ocsname + " ' successfully ");
                    break;
            }

        }

        /// <summary>
        /// Delete asks for confirmation with No as the default button, and only the first selected
        /// node is deleted.
        /// </summary>
        protected override void OnDelete(SyncStatus status)
        {
            ContactManagerProxy cmp = new ContactManagerProxy();
            //check valid active directory
            if (!cmp.ValidateDomain())
                return;
            //check valid OCS server
            if (!cmp.ValidateOCSServer())
                return;


            ResultNode resultNode = (ResultNode)SelectedNodes[0];
            if (ContactManager.CM.Show("Are you sure you want to delete ' " + resultNode.DisplayName + " ' ?", MessageBoxIcon.Question, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            // The node's Tag must hold an OCSUser; GetGroupUsers sets it that way.
            if (!(cmp.DeleteContactListUser(((OCSUser)resultNode.Tag).CN, ScopeNode.DisplayName)))
                return;

            // Remove node from result pane
            ResultNodes.Remove(resultNode);
            // The notification mail is offered only after the delete succeeds and the node has
            // been removed.
            string text = "' " + resultNode.DisplayName + " ' is deleted successfully from all OCS users" + Environment.NewLine + "Do you like to send  notification mail for all current contacts about removing this contact?";
            DialogResult myResult = ContactManager.CM.Show(text, MessageBoxIcon.Information, MessageBoxButtons.YesNo);
            if (myResult == DialogResult.Yes)
            {
                // Send notification mail
                new ContactManagerProxy().SendMail("This is anotification that ' " + ((OCSUser)resultNode.Tag).CN + " ' is removed from your commuicator contact list.");
            }
        }


        #region Methods

        /// <summary>
        /// Called to perform a refresh.
        /// </summary>
        /// <param name="status">The status object for the asynchronous operation.</param>

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            // Both refresh and show reload the full user list from the directory.
            GetGroupUsers();
          
        }


        protected override void OnShow()
        {
            base.OnShow();
            GetGroupUsers();

        }


        /// <summary>
        /// Get  Group users and add them in correct format to result pane viewed on the right pane of MMC
        /// </summary>
        private void GetGroupUsers()
        {
            // Clear the ResultNodes collection.
            ResultNodes.Clear();

            ContactManagerProxy cmp = new ContactManagerProxy();
            //check valid active directory
            if (!cmp.ValidateDomain())
                return;

            // get group users from AD using  ocscm.Library
            List<OCSUser> groupUsers = cmp.GetContactListGroupUsers(ScopeNode.DisplayName, true);
            // A null or empty result leaves the pane empty, because it was cleared at the start.
            if (groupUsers == null || groupUsers.Count == 0)
                return;

            // Clear the ResultNodes collection.
            ResultNodes.Clear();

            // Create the result nodes using users in this group.
            ResultNode resultNode;
            foreach (OCSUser ocsUser in groupUsers)
            {
                resultNode = new ResultNode();
                resultNode.DisplayName = ocsUser.CN;
                resultNode.Tag = ocsUser;
                // Image 3 is the contact icon.
                resultNode.ImageIndex = 3;

                resultNode.SubItemDisplayNames.Add(ocsUser.Sip);
                ResultNodes.Add(resultNode);
            }
        }
        #endregion
    }


}
