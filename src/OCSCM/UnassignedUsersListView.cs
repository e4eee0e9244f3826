namespace OCSCM
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Action = Microsoft.ManagementConsole.Action;
    using ActionGroup = Microsoft.ManagementConsole.ActionGroup;
    using Microsoft.ManagementConsole;
    using PL;
    using System.Windows.Forms;
    using ContactManager;

    /// <summary>
    /// Represents the view of unassigned users
    /// </summary>
    class UnassignedUsersListView : MmcListView
    {
        /// <summary>
        /// Result view of directory users not yet managed; from here they are enabled and assigned
        /// to groups.
        /// </summary>
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // Set the title of the first column.
            Columns[0].Title = "Name ";

            // Set the width of the first column.
            Columns[0].SetWidth(150);

            // configure view as a report
            Columns.Add(new MmcListViewColumn("Live Communication Address", 200));

            //set the list view mode
            Mode = MmcListViewMode.Report;

            //Add refresh action to results page on the right pane
            ModeActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Refresh", "", -1,"Refresh"));
        }



        /// <summary>
        /// BeginUpdates and EndUpdates group the clear and action changes into one update.
        /// </summary>
        protected override void OnSelectionChanged(SyncStatus status)
        {
                SelectionData.BeginUpdates();

                base.OnSelectionChanged(status);

                if (SelectedNodes.Count == 0)
                {
                    SelectionData.Clear();
                }
                else
                {
                    // Update the SelectionData object.
                    SelectionData.Update(null, SelectedNodes.Count > 1, null, null);

                    //Assign user to one of the configured groups (Bound)
                    SelectionData.ActionsPaneItems.Clear();

                    //GetGroups
                    SelectionData.ActionsPaneItems.Add(GetGroups());

                }
                SelectionData.EndUpdates();
            }

        protected override void OnSelectionAction(Action action, AsyncStatus status)
        {
            switch ((string)action.Tag)
            {
                case "GroupName":
                    // The clicked action's display name is taken as the target group name.
                    Assign(action.DisplayName);
                    break;
                case "NewGroup":

                    //show new group form
                    NewGroupForm ngf = new NewGroupForm();
                    DialogResult dr = SnapIn.Console.ShowDialog(ngf);

                    //create new groupNode with name the user choosed and assign the selected users to it
                    if (dr == DialogResult.OK)
                    {
                        ActionGroupScopeNode ocsGroup = new ActionGroupScopeNode();

                        ocsGroup.DisplayName = ngf.GroupName;
                        ocsGroup.ImageIndex = 2;
                        ocsGroup.SelectedImageIndex = 2;
                        // The new group node starts with Tag 0.
                        ocsGroup.Tag = 0;

                        // config the listView

                        MmcListViewDescription listView = new MmcListViewDescription();
                        listView.DisplayName = "Group (MmcListView)";
                        listView.ViewType = typeof(GrouptListView);
                        // Group views are single-select, so their actions only work on one node.
                        listView.Options = MmcListViewOptions.ExcludeScopeNodes | MmcListViewOptions.SingleSelect;

                        // Add to the group list
                        ocsGroup.ViewDescriptions.Add(listView);
                        SnapIn.RootNode.Children.OfType<ContactListScopeNode>().Single().Children.Add(ocsGroup);

                        //display an information message that group is created successfully.
                        ContactManager.CM.Show("'" + ngf.GroupName + "' is created successfully");

                        // assign selected users to this new group
                        Assign(ngf.GroupName);

                    }
                    break;

                case "Refresh":
                    // Clearing before GetData keeps the same users from being listed twice.
                    ResultNodes.Clear();
                    GetData();
                    break;
            }

           


        }

        #region Methods
        /// <summary>
        /// Called to show the view on startup 
        /// </summary>
        protected override void OnShow()
        {
              // Clear the ResultNodes collection.
             ResultNodes.Clear();

            // Call to the get data function to collect data at startup
              GetData();

        }

    

        /// <summary>
        /// When the lookup fails or finds no users, the description bar keeps its last count.
        /// </summary>
        private void GetData()
        {
            // Get list of unmanaged users from the AD using collection of custom object which defines all user properties (ocscm.library)
            List<OCSUser> unManagedUsers = new ContactManagerProxy().GetUnManagedUsers();

            //If error or no users , stop the function ;
            if (unManagedUsers == null || unManagedUsers.Count == 0)
                return;


            DescriptionBarText = unManagedUsers.Count.ToString() + " users";

            // Create the result nodes using users
            ResultNode resultNode;
            foreach (OCSUser ocsUser in unManagedUsers)
            {
                resultNode = new ResultNode();
                resultNode.Tag = ocsUser;
                resultNode.ImageIndex = 5;
                resultNode.DisplayName = ocsUser.CN;
                // A null Sip is shown as an empty cell, since unmanaged users may have no address
                // yet.
                resultNode.SubItemDisplayNames.Add((ocsUser.Sip == null) ? "" : ocsUser.Sip);
                ResultNodes.Add(resultNode);
            }
        }

        /// <summary>
        /// if there are no OCS groups "configuration" create new group item , other wise  show all, the group and action will assign the selected user to the selected  user.
        /// </summary>
        /// <returns></returns>
        private ActionGroup GetGroups()
        {
            // Group actions use the tag GroupName and their display name is the group; when no
            // groups exist, a single New Group action is offered in their place.
            ActionGroup assign = new ActionGroup("Assign", " Assign AD User to Contact List Group", 9);
            List<OCSGroup> groups = new ContactManagerProxy().GetContactListGroups();
            if (groups != null && groups.Count > 0)
            {
                foreach (OCSGroup ocsGroup in groups)
                {
                    assign.Items.Add(new Microsoft.ManagementConsole.Action(ocsGroup.Name, "", -1, "GroupName"));
                }
            }
            else
            {
                assign.Items.Add(new Microsoft.ManagementConsole.Action("New Group", "", -1, "NewGroup"));
            }
            return assign;


        }

        /// <summary>
        /// Called when the user selects an action associated with the current mode. 
        /// </summary>
        /// <param name="action">The action that was invoked.</param>
        /// <param name="status">The status object for the asynchronous operation.</param>
        protected override void OnModeAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            // Refresh is handled both as a mode action and as a selection action.
            switch ((string) action.Tag )
            {
                case "Refresh":
                    ResultNodes.Clear();
                    GetData();
                    break;
            }
        }


        /// <summary>
        /// Occurs when selected Groups Actions is clicked 
        /// </summary>
        /// <param name="groupName">The group the selected users are assigned to.</param>
        public void Assign(string groupName)
        {
            ContactManagerProxy cmp = new ContactManagerProxy();


            //check if user has permission to enable OCS users or not
            // Active directory
            if (!cmp.ValidateDomain())
                return;
            //OCS
            if (!cmp.ValidateOCSServer())
                return;
           

            // The selection is copied first because nodes are removed from ResultNodes inside the
            // loop.
            Microsoft.ManagementConsole.Node[] selectedNodes = SelectedNodes.ToArray();
            foreach (Node node in selectedNodes)
            {
                

                OCSUser ocsUser = (OCSUser)node.Tag;

                // Both values are reset for each user; the SIP address is filled in by EnableOCSUser.
                string ocsdomainAddress = "";
                string sip = "";
             

                    // if the selected user contact is already enabled dont enter this loop as => enable user add ocs contact, remove user's contact list, assign groups to selected users
                    if (!ocsUser.OCSEnable)
                    {

                        //Get first ocsdomainAddress if there is more than one let user choose himself
                        ocsdomainAddress = "";

                        // Get all Lcs address in the system
                        ArrayList lcsDomainAddress = new ContactManagerProxy().GetLCSDomainsAddress();
                      
                        // if there is more than LCS domains in the system let user choose from a combo list
                      
                        if (lcsDomainAddress.Count > 1)
                        {
                            // With more than one domain the admin chooses one; cancelling the
                            // dialog stops the whole batch, not just this user.
                            EnableOCSUserForm ocsUserForm = new EnableOCSUserForm(ocsUser.CN, lcsDomainAddress);
                            DialogResult dr = SnapIn.Console.ShowDialog(ocsUserForm);
                            if (dr == DialogResult.OK)
                                ocsdomainAddress = ocsUserForm.OCSdomainAddress;
                            else
                                break;
                        }
                        else if (lcsDomainAddress.Count == 1)
                            ocsdomainAddress = lcsDomainAddress[0].ToString();
                        else
                        {
                            // With no domain offered no user can be enabled, so the batch stops.
                            ContactManager.CM.Show("'" + ocsUser.CN + "' can't be enabled, because the OCS server has no SIP domain.");
                            break;
                        }


                        //Enable OCS for this user
                        if(!(cmp.EnableOCSUser(ref ocsUser,ref sip,"", ocsdomainAddress)))
                        {
                            // A failed enable skips only this user and the loop goes on.
                            ContactManager.CM.Show("'" + ocsUser.CN + "' is not found , Please refresh unmanaged users data and try again.");
                            continue;
                        }


                        // The instance ID is looked up by Sip when EnableOCSUser has not set it.
                        if (ocsUser.UserInstanceID == null)
                            ocsUser.UserInstanceID = cmp.GetUserInstanceID(ocsUser.Sip);


                        //Get correct GroupNo from database, if it not exist , Get Highest group number in the configuration and create new GroupNo by this Sql Query
                        // and Set new OCSuser Groupno to this number
                        if(!cmp.GetGroupNo(groupName,ocsUser.UserInstanceID))
                            break;
                    }

                    // Already-enabled users skip enabling and the group number step, but still get
                    // their contacts and groups reset here.
                    if (ocsUser.UserInstanceID == null)
                        ocsUser.UserInstanceID = cmp.GetUserInstanceID(ocsUser.Sip);

                    // Delete any contacts assined to the ocsUser by deleting all contacts in his database
                    if (!cmp.DeleteOCSUserContacts(ocsUser.UserInstanceID))
                        continue;
                    // Delete any Groups assined to the ocsUser by deleting all GL in his database
                    if (!cmp.DeleteOCSUserGroups(ocsUser.UserInstanceID))
                        continue;

                    //AssignContactList to ocs user
                    if (!(cmp.NewAssignContactListToOCSUser( ocsUser,  groupName)))
                        continue;

                    // The node is removed only when every step has succeeded, so a failed user
                    // stays listed and can be tried again.
                    if (!(cmp.AddUserToContactGroup(ocsUser.CN, groupName)))
                        continue;

                    //OCSUser removed from unmarnaged users list
                    ResultNodes.Remove((ResultNode)node);

                    // Tell the admin that this user belongs now to this group
                    ContactManager.CM.Show("' " + ocsUser.CN + " ' assigned to '" + groupName + "' successfully");

                    // The count is updated after each removal, so it stays correct when the batch
                    // stops partway.
                    DescriptionBarText = ResultNodes.Count.ToString() + " users";
                
            }
        }

        #endregion


    }
}
