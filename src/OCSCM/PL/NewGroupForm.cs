/*
 * Dialog that asks for a new contact list group name and creates the group. OK trims the text and
 * rejects an empty name. It then fetches the current groups, refusing to add when there are
 * already 63 or more and rejecting an exact duplicate name. Only then does it call AddGroup, and
 * only a successful add closes the dialog with OK. The caller reads GroupName afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ContactManager;

namespace OCSCM.PL
{
    /// <summary>
    /// Class for adding new Contact List group
    /// </summary>
    public class NewGroupForm : Form
    {
        #region Controls

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox _newGroupTextBox;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Label _groupNameLabel;

        #endregion

        #region Variables

        #region Public variables

        /// <summary>
        /// New contact list group name
        /// </summary>
        public string GroupName
        {
            get
            {
                return _groupName;
            }
        }

        #endregion
        #endregion

        #region Private variables

        /// <summary>
        /// Set on every OK click, even when the add is refused, so read GroupName only after an OK
        /// result.
        /// </summary>
        private string _groupName = "";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public NewGroupForm()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        #region Private methods

        private void _okButton_Click(object sender, EventArgs e)
        {
            // The wait cursor is reset on each exit path below.
            this.Cursor = Cursors.WaitCursor;
            // Input is capped at 64 characters by the text box, and surrounding spaces are
            // dropped, so "  Team " becomes "Team".
            _groupName = _newGroupTextBox.Text.Trim();

            if (String.IsNullOrEmpty(_groupName) == true)
            {
                MessageBox.Show("Please enter valid group name", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _newGroupTextBox.Clear();
                _newGroupTextBox.Focus();
                // Keeps the OK button from closing the dialog, so the user can retype.
                _okButton.DialogResult = DialogResult.None;
                this.Cursor = Cursors.Default;
                return;
            }

            ContactManagerProxy contactManager = new ContactManagerProxy();
            
            List<OCSGroup> contactListGroup = contactManager.GetContactListGroups();
            
            // A null or empty list skips both the limit and the duplicate checks and goes straight
            // to AddGroup.
            if (contactListGroup != null)
            if ( contactListGroup.Count > 0 )
            {
                // With 63 or more groups the dialog closes with Cancel and no group is added.
                if (contactListGroup.Count >= 63)
                {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("Maximum no of contact list groups is 63", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                    return;
                }
                foreach (OCSGroup group in contactListGroup)
                {
                    // The == comparison is ordinal and case-sensitive, so "Team" and "team" count
                    // as different names.
                    if (_groupName == group.Name)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show("'" + _groupName + "' is already exist, please enter new group name", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        _newGroupTextBox.SelectAll();
                        _newGroupTextBox.Focus();
                        return;
                    }
                }
            }
            // When AddGroup returns false, the dialog stays open and the text is selected for
            // another try. The lines after the if also run after a successful Close.
            if (new ContactManagerProxy().AddGroup(_groupName) == true)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            this.Cursor = Cursors.Default;
            _newGroupTextBox.SelectAll();
            _newGroupTextBox.Focus();
        }
        /// <summary>
        /// Cancel closes the dialog through the button's DialogResult and the form's CancelButton,
        /// so this handler needs no body.
        /// </summary>
        private void _cancelButton_Click(object sender, EventArgs e)
        {
             
        }
        #endregion
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is released here; the form's controls are disposed by
            // base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewGroupForm));
            this._newGroupTextBox = new System.Windows.Forms.TextBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._groupNameLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _newGroupTextBox
            // 
            this._newGroupTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._newGroupTextBox.Location = new System.Drawing.Point(80, 17);
            this._newGroupTextBox.MaxLength = 64;
            this._newGroupTextBox.Name = "_newGroupTextBox";
            this._newGroupTextBox.Size = new System.Drawing.Size(287, 21);
            this._newGroupTextBox.TabIndex = 0;
            // 
            // _okButton
            // 
            this._okButton.Location = new System.Drawing.Point(207, 48);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(77, 23);
            this._okButton.TabIndex = 1;
            this._okButton.Text = "&Ok";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(290, 48);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(77, 23);
            this._cancelButton.TabIndex = 2;
            this._cancelButton.Text = "&Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _groupNameLabel
            // 
            this._groupNameLabel.AutoSize = true;
            this._groupNameLabel.Location = new System.Drawing.Point(6, 21);
            this._groupNameLabel.Name = "_groupNameLabel";
            this._groupNameLabel.Size = new System.Drawing.Size(68, 13);
            this._groupNameLabel.TabIndex = 3;
            this._groupNameLabel.Text = "Group name:";
            // 
            // NewGroupForm
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(382, 78);
            this.Controls.Add(this._groupNameLabel);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._newGroupTextBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(390, 105);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(390, 105);
            this.Name = "NewGroupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " New Group";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
