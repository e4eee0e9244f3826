#region Using Directives

        using System.Windows.Forms;

        using Microsoft.ManagementConsole;
        using OCSCM.PL;
#endregion

namespace OCSCM
{
    /// <summary>
    /// Property page hosting ConfigurationPropertiesControl; the selected ResultNode is read from
    /// ParentSheet.SelectionObject on initialize, apply and cancel.
    /// </summary>
    public class ConfigurationPropertyPage : PropertyPage
    {
        #region Private Members

        private ConfigurationPropertiesControl configPropertiesControl = null;

        #endregion


        #region Constructor

        public ConfigurationPropertyPage()
        {
            // Set the property page title
            this.Title = "Configuration Property Page";

            // Create an instance of the user control
            this.configPropertiesControl = new ConfigurationPropertiesControl(this);

            // Set the user control as this PropertyPage's control 
            this.Control = this.configPropertiesControl;
        }

        /// <summary>
        /// Initializes the Configuration dialog
        /// </summary>
        /// 
        protected override void OnInitialize()
        {
            // Do not delete the call to base here.	
            base.OnInitialize();

            // Loads the selected node's name and value into the control, which also clears Dirty.
            this.configPropertiesControl.RefreshData((ResultNode)this.ParentSheet.SelectionObject);
        }

        /// <summary>
        /// Update the data when Apply is clicked.
        /// Compare the view data with the actual data to check if there's any modification.
        /// </summary>
        /// <returns></returns>
        /// 
        protected override bool OnApply()
        {
            // Validation also writes the value to the directory, so the node's displayed value is
            // updated only after a value passes validation.
            if (this.configPropertiesControl.CanApplyChanges())
                this.configPropertiesControl.UpdateData((ResultNode)this.ParentSheet.SelectionObject);
            else
                return false;

            // Returning false keeps the sheet open with the error provider showing.
            return true;
        }

        /// <summary>
        /// Update the data when Apply is clicked.
        /// </summary>
        /// <returns></returns>
        /// 
        protected override bool OnOK()
        {
            // OK runs the same validation and store as Apply, so a rejected value keeps the sheet
            // open.
            return this.OnApply();
        }

        /// <summary>
        /// Validate the QueryCncel
        /// Make sure that when the property page is open and 
        /// another node is selected in scope pane then the 
        /// OnCancel method is called.
        /// </summary>
        /// <returns></returns>
        /// 
        protected override bool QueryCancel()
        {
            // Always allows cancel, so OnCancel always runs.
            return true;
        }

        /// <summary>
        /// Reloads the view from the node, discarding edits that were never applied.
        /// </summary>
        protected override void OnCancel()
        {
            // On cancel we can reset the the view with server object data
            this.configPropertiesControl.RefreshData((ResultNode)this.ParentSheet.SelectionObject);
        }
        #endregion
    }
}
