using System;

namespace OCSCM
{
    /// <summary>
    /// The ConfigurationListView class is the Main Result View (list view) that
    /// displays the configurations.
    /// </summary>
    class ConfigurationListView : Microsoft.ManagementConsole.MmcListView
    {
        /// <summary>
        /// Method called to initialize the view
        /// </summary>
        /// <param name="status">object containing status information for the asynchronous operation.</param>
        protected override void OnInitialize(Microsoft.ManagementConsole.AsyncStatus status)
        {
            // The parent class initialization does nothing but make sure
            // the view is properly initialized by the snapin object model base code
            base.OnInitialize(status);

            // Setup the columns to be displayed
            Columns[0].Title = "Name";
            // Column 0 exists by default, so it is only renamed and resized; the value column is
            // added.
            Columns[0].SetWidth(200);
            Columns.Add(new Microsoft.ManagementConsole.MmcListViewColumn("Value", 200));

            // List View Mode configuration
            Mode = Microsoft.ManagementConsole.MmcListViewMode.Report;

            // Specify Properties as standard verb
            SelectionData.EnabledStandardVerbs =
                Microsoft.ManagementConsole.StandardVerbs.Properties;

            // Actions pane items for the refresh service on the ListView
            Microsoft.ManagementConsole.Action refresh
                = new Microsoft.ManagementConsole.Action("Refresh", "", -1, "refresh");
            // Refresh reuses OnShow, which clears the list before reloading, so repeated refreshes
            // never duplicate nodes.
            refresh.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(action_Triggered);
            // The list is cleared first so the pane holds only the refresh action, even if
            // initialization runs again.
            ActionsPaneItems.Clear();
            ActionsPaneItems.Add(refresh);
        }

        void action_Triggered(object sender, Microsoft.ManagementConsole.ActionEventArgs e)
        {
            OnShow();
        }

        /// <summary>
        /// Method called when the selection changes.
        /// </summary>
        /// <param name="status">Object containing status information for the operation.</param>
        protected override void OnSelectionChanged(
                        Microsoft.ManagementConsole.SyncStatus status)
        {
            base.OnSelectionChanged(status);
            // With nothing selected, the selection data is cleared so the Properties verb is not
            // offered.
            if (0 == SelectedNodes.Count)
            {
                SelectionData.Clear();
                return;
            }
            SelectionData.Update(
                (Microsoft.ManagementConsole.ResultNode)SelectedNodes[0],
                (SelectedNodes.Count > 1), null, null);
            // Selected nodes get no node-specific actions; only the standard Properties verb
            // remains.
            SelectionData.ActionsPaneItems.Clear();
        }

        /// <summary>
        /// Method called when the verb Properties is received by this view.
        /// </summary>
        /// <param name="propertyPageCollection">Property page collection him</param>
        protected override void OnAddPropertyPages(
            Microsoft.ManagementConsole.PropertyPageCollection propertyPageCollection)
        {
            // No page is added without a selection, since the page edits the selected item.
            if (0 == SelectedNodes.Count)
            {
                return;
            }

            propertyPageCollection.Add(new ConfigurationPropertyPage());
        }

        #region ViewRefresh
        /// <summary>
        /// Method called the view receives the verb refresh.
        /// Removes the existing result nodes and displays all the configuration values 
        /// </summary>
        protected override void OnShow()
        {
            ResultNodes.Clear();           
            GetConfigurationData();
        }
        #endregion

        private void GetConfigurationData()
        {
            ContactManager.ContactManagerProxy config = new ContactManager.ContactManagerProxy();
            // When the domain check fails, the view stays empty and no further directory calls are
            // made.
            if (!config.ValidateDomain())
            {
                return;
            }
            System.Collections.Generic.Dictionary<string, string> configData = config.GetConfigurationValues();
            // A null result means the lookup failed; the list is left empty.
            if (configData == null)
                return;
            foreach (var item in configData)
            {
                Microsoft.ManagementConsole.ResultNode configurationNode = new Microsoft.ManagementConsole.ResultNode();
                configurationNode.DisplayName = item.Key;
                configurationNode.ImageIndex = 7;
                // The stored password is never shown. A fixed run of dots hides its length, and an
                // empty password shows as empty.
                if (item.Key == "Mail Account Password" && item.Value.Length >0)
                    configurationNode.SubItemDisplayNames.Add("•••••••••");
                else
                configurationNode.SubItemDisplayNames.Add(item.Value);
                ResultNodes.Add(configurationNode);
            }

        }
    }
}
