namespace OCSCM
{
    using System;
    using System.Collections.Generic;
    using Microsoft.ManagementConsole;
    using System.Windows.Forms;
    using ContactManager;
    using System.Security.Principal;
    using System.Threading;

    /// <summary>
    /// Represents the root node of the scope tree.
    /// </summary>
    internal class RootNodeScopeNode : ScopeNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RootNodeScopeNode"/> class.
        /// </summary>
        public RootNodeScopeNode()
        {
            //Initialize  static object to have access to MMC Console
            ContactManager.CM.Console = SnapIn.Console;
            
            // SetRootNode runs here and again on every refresh, so the checks and child nodes are
            // rebuilt each time the console refreshes the root.
            SetRootNode();
        }

        /// <summary>
        /// Creates the root node configuration
        /// </summary>
        private void SetRootNode()
        {
            // Clearing first keeps a refresh from adding a second copy of each child node.
            Children.Clear();
            DisplayName = "OCS Contact Management";
            ImageIndex = 0;
            // The root offers the Properties and Refresh verbs.
            EnabledStandardVerbs = StandardVerbs.Properties | StandardVerbs.Refresh;

            // Only members of the built-in Administrators group get any child nodes; everyone else
            // gets the error message view instead.
            if (ValidateUser())
            {
                
                // The directory and server checks must both pass before the configurations are
                // created or any child node exists; if either fails the root is left with no
                // children.
                if (new ContactManagerProxy().ValidateDomain() && new ContactManagerProxy().ValidateOCSServer())
                {
                    //Create OCS configuration  and dialin configurations "if not exist "
                    new ContactManagerProxy().CreateOCSConfigurations();

                    //create contactlist node
                    ContactListScopeNode contactListScopeNode = new ContactListScopeNode();
                    // Image indices select strips in the order the snap-in adds them: 1 is the
                    // contact list icon, 4 the unmanaged icon and 6 the configuration icon.
                    contactListScopeNode.DisplayName = "Contact List";
                    contactListScopeNode.ImageIndex = 1;
                    contactListScopeNode.SelectedImageIndex = 1;

                    //create listview for contactlist node
                    MmcListViewDescription contactListMMCDescription = new MmcListViewDescription();
                    contactListMMCDescription.DisplayName = "Users (MmcListView)";
                    contactListMMCDescription.ViewType = typeof(ContactListView);
                    contactListScopeNode.ViewDescriptions.Add(contactListMMCDescription);


                    //create unassigned users node
                    ScopeNode unassignedScopeNode = new ScopeNode(true);
                    unassignedScopeNode.DisplayName = "Unassigned Users";
                    unassignedScopeNode.ImageIndex = 4;
                    unassignedScopeNode.SelectedImageIndex = 4;

                    //create listview for unassigned users node
                    MmcListViewDescription unassignedUsersMMCDescription = new MmcListViewDescription();
                    unassignedUsersMMCDescription.DisplayName = "UnassignedUsersListView";
                    unassignedUsersMMCDescription.Options = MmcListViewOptions.AllowUserInitiatedModeChanges;
                    unassignedUsersMMCDescription.ViewType = typeof(UnassignedUsersListView);
                    unassignedScopeNode.ViewDescriptions.Add(unassignedUsersMMCDescription);


                    //create configuration node
                    ScopeNode configurationScopeNode = new ScopeNode(true);
                    configurationScopeNode.DisplayName = "Configuration";
                    configurationScopeNode.ImageIndex = 6;
                    configurationScopeNode.SelectedImageIndex = 6;

                    //create listview for configuration node
                    MmcListViewDescription configurationMMCDescription = new MmcListViewDescription();
                    configurationMMCDescription.DisplayName = "list view for configuration";
                    configurationMMCDescription.ViewType = typeof(ConfigurationListView);
                    configurationMMCDescription.Options = MmcListViewOptions.AllowUserInitiatedModeChanges;
                    configurationScopeNode.ViewDescriptions.Add(configurationMMCDescription);
                    

                    //Add nodes to scope pane
                    Children.Add(contactListScopeNode);
                    // Children are shown in the order they are added, so this order fixes the tree
                    // order under the root.
                    Children.Add(unassignedScopeNode);
                    Children.Add(configurationScopeNode);
                }
                

            }
            else
            {
                // This box is shown before the error view is attached, so the admin sees it while
                // the root node is still being built.
                MessageBox.Show("error");
                MessageViewDescription myViewDescription = new MessageViewDescription();

                myViewDescription.Title = "OCSCM Error";
                myViewDescription.DisplayName = "Error";
                myViewDescription.BodyText = "You don't have sufficient privilge to do this operation." + Environment.NewLine + "Only members in administrators group can do these operation.";
                myViewDescription.IconId = MessageViewIcon.Error;
                ViewDescriptions.Add(myViewDescription);

                // clear the navigation pane of child nodes which are not required 
                Children.Add(new ScopeNode());
                // The ScopeNode is added and then removed at once, so the root is left with no
                // children and only the message view shows.
                Children.Clear();


            }

        }

        /// <summary>
        /// Returns true only when the current Windows user is in the built-in Administrators role;
        /// a SecurityException while reading the principal counts as not allowed.
        /// </summary>
        private bool ValidateUser()
        {
            WindowsPrincipal principal = null;
            try
            {
                AppDomain domain = AppDomain.CurrentDomain;
                // The principal policy must be set before Thread.CurrentPrincipal is read, or the
                // cast below gives null.
                domain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                WindowsIdentity.GetCurrent();

                principal = Thread.CurrentPrincipal as System.Security.Principal.WindowsPrincipal;

                // Check whether the user belongs to the Administrators group
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
        }

        #region Methods

        /// <summary>
        /// Called to perform a refresh.
        /// </summary>
        /// <param name="status">The status object for the asynchronous operation.</param>
        protected override void OnRefresh(AsyncStatus status)
        {
            // A refresh repeats the whole privilege, domain and server check and rebuilds the
            // child nodes.
            SetRootNode();

        }
        #endregion


    }
}
