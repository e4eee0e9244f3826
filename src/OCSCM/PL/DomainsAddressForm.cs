/*
 * Dialog that lets the user pick one domain address from a drop-down list. The list comes either
 * from the constructor argument or, when none was given, from ContactManagerProxy when the form
 * loads. OK copies the chosen text into OCSdomainAddress and closes the dialog. Cancel closes it
 * through the button's DialogResult and leaves that value empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ContactManager;
using System.Collections;

namespace OCSCM.PL
{
    /// <summary>
    /// Form for selecting an LCS domain address
    /// </summary>
    public class EnableOCSUserForm : Form
    {
        #region Controls

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox LCSDomainAddresscomboBox;
        private System.Windows.Forms.Label _domainAddressLabel;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;

        #endregion

        #region Variables

        #region Public variables

        /// <summary>
        /// Selected LCS domain address
        /// </summary>
        public string OCSdomainAddress
        {
            get
            {
                // Read this only after ShowDialog returns OK; otherwise it is still the initial
                // empty string.
                return _LCSdomainAddress;
            }
        }

        #endregion
        #endregion

        #region Private variables

        private string _LCSdomainAddress = "";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public EnableOCSUserForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Offers the given domain addresses for enabling the named user.
        /// </summary>
        public EnableOCSUserForm(string userCN, ArrayList domainsAddress) : this()
        {
            // The window title shows the user being enabled.
            this.Text = userCN;
            // Because DataSource is set before Load, the Load handler sees it as non-null and
            // skips the directory lookup.
            LCSDomainAddresscomboBox.DataSource = domainsAddress;
        }
        #endregion

        #region Methods

        #region Private methods

        /// <summary>
        /// Stores the combo text as the result; with a DropDownList this is the selected item, or
        /// empty if the list is empty. The dialog answers OK.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            this._LCSdomainAddress = LCSDomainAddresscomboBox.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void GetAllLCSDomainAddress()
        {
            ContactManagerProxy contactManager = new ContactManagerProxy();

            // Each call makes a new proxy and a fresh query, with no caching between form loads.
            ArrayList LCSdomainAddress = contactManager.GetLCSDomainsAddress();
            LCSDomainAddresscomboBox.DataSource = LCSdomainAddress;

        }

        /// <summary>
        /// Unless the caller gave the list, it is loaded on each form load, so it reflects current
        /// directory data.
        /// </summary>
        private void DomainsAddressForm_Load(object sender, EventArgs e)
        {
            // Only the parameterless constructor reaches this lookup.
            if (LCSDomainAddresscomboBox.DataSource == null)
                GetAllLCSDomainAddress();
        }
        #endregion
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnableOCSUserForm));
            this.LCSDomainAddresscomboBox = new System.Windows.Forms.ComboBox();
            this._domainAddressLabel = new System.Windows.Forms.Label();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LCSDomainAddresscomboBox
            // 
            this.LCSDomainAddresscomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LCSDomainAddresscomboBox.FormattingEnabled = true;
            this.LCSDomainAddresscomboBox.Location = new System.Drawing.Point(117, 13);
            this.LCSDomainAddresscomboBox.Name = "LCSDomainAddresscomboBox";
            this.LCSDomainAddresscomboBox.Size = new System.Drawing.Size(255, 21);
            this.LCSDomainAddresscomboBox.TabIndex = 8;
            // 
            // _domainAddressLabel
            // 
            this._domainAddressLabel.AutoSize = true;
            this._domainAddressLabel.Location = new System.Drawing.Point(11, 16);
            this._domainAddressLabel.Name = "_domainAddressLabel";
            this._domainAddressLabel.Size = new System.Drawing.Size(110, 13);
            this._domainAddressLabel.TabIndex = 7;
            this._domainAddressLabel.Text = "LCS Domain Address:";
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(295, 43);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(77, 23);
            this._cancelButton.TabIndex = 6;
            this._cancelButton.Text = "&Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _okButton
            // 
            this._okButton.Location = new System.Drawing.Point(212, 43);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(77, 23);
            this._okButton.TabIndex = 5;
            this._okButton.Text = "&Ok";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // DomainsAddressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(382, 78);
            this.Controls.Add(this.LCSDomainAddresscomboBox);
            this.Controls.Add(this._domainAddressLabel);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DomainsAddressForm";
            this.Text = "DomainsAddressForm";
            this.Load += new System.EventHandler(this.DomainsAddressForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
