/*
 * Edits one configuration value in a property page. The page calls RefreshData on init and on
 * cancel. On apply it first calls CanApplyChanges, which validates the text and writes it to the
 * store through ContactManagerProxy. Only when that returns true does it call UpdateData, which
 * copies the value back into the node. The page's Dirty flag is set by typing and cleared by both
 * RefreshData and UpdateData. The node's DisplayName picks the validation rule and the store key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using ContactManager;

namespace OCSCM.PL
{
    public class ConfigurationPropertiesControl : System.Windows.Forms.UserControl
    {
        #region Private Members

        /// <summary>
        /// The owning page, whose Dirty flag this control sets and clears.
        /// </summary>
        private ConfigurationPropertyPage configurationPropertyPage = null;

        #endregion

        #region Controls
        private System.Windows.Forms.TextBox _valueTextbox;
        private System.Windows.Forms.Label ConfigurationValue;
        private System.Windows.Forms.Label _nameLabel;
        private System.Windows.Forms.Label ConfigurationName;

        private System.Windows.Forms.GroupBox ConfigurationInfo;
        private System.Windows.Forms.ErrorProvider configurationerrorProvider;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationPropertiesControl(ConfigurationPropertyPage parentPropertyPage)
        {
            InitializeComponent();
            this.configurationPropertyPage = parentPropertyPage;
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Refresh the data in the view.
        /// </summary>
        /// <param name="configurationNode"></param>
        /// 
        public void RefreshData(ResultNode configurationNode)
        {
            // The label text set here is what CanApplyChanges and UpdateData later use to pick the
            // rule, so the same display name strings must match the switch below.
            _nameLabel.Text = configurationNode.DisplayName;
            if (configurationNode.DisplayName == "Mail Account Password")
            {
                // Masks the typed characters for the password row.
                _valueTextbox.PasswordChar = '•';
            }
            // Assigning Text fires TextChanged, which sets Dirty, so the reset on the next line
            // must come after it.
            _valueTextbox.Text = configurationNode.SubItemDisplayNames[0];
            this.configurationPropertyPage.Dirty = false;
        }
        
        /// <summary>
        /// Update the underlying configuration object with the view data. This is called once when the APPLY button is clicked.
        /// </summary>
        /// <param name="configurationNode"></param>
        /// 
        public void UpdateData(ResultNode configurationNode)
        {
            // For the password, the node shows a fixed mask instead of the entered text, so it
            // never displays the password.
            if (_nameLabel.Text == "Mail Account Password")
            {
                // Overwrites the sub-item with the mask and stops, so the real text is never
                // copied into the node.
                configurationNode.SubItemDisplayNames[0] = "•••••••••";
                this.configurationPropertyPage.Dirty = false;
                return;
                    
            }
             // Trimmed, matching the trimmed value that validation checked and stored.
             configurationNode.SubItemDisplayNames[0] = _valueTextbox.Text.Trim();

            this.configurationPropertyPage.Dirty = false;
        }

        /// <summary>
        /// Validate the changes.
        /// </summary>
        /// <returns></returns>
        /// 
        public bool CanApplyChanges()
        {
            // Has the side effect of writing a valid value to the store before UpdateData runs.
            if (ValidateResultNode(_nameLabel.Text))
                return true;
            else
                return false;
        }
        #endregion

        #region Private Members
        private void ConfigurationValueTextbox_TextChanged(object sender, EventArgs e)
        {
            // Any edit, including one undone by retyping, marks the page as having changes to
            // apply.
            configurationPropertyPage.Dirty = true;
        }
        
        /// <summary>
        /// Validates the entered configuration value and stores it when valid.
        /// </summary>
        /// <param name="configurationName">Name of the configuration value to be validated</param>
        /// <returns>return true if validates successfully false if not.</returns>
        /// 
        public bool ValidateResultNode(string configurationName)
        {
            // Empty or whitespace-only input passes without any store write and without clearing
            // an earlier error icon.
            string configValue = _valueTextbox.Text.Trim();
            if (string.IsNullOrEmpty(configValue))
            {
                return true;
            }

            switch (configurationName)
            {
                case "Mail Account Name":
                    if (Regex.IsMatch(configValue, @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
                    {
                        configurationerrorProvider.SetError(_valueTextbox, "");
                        // The store is written here, during validation, not in UpdateData.
                        new ContactManagerProxy().SetItemValue(AdObject.MailAccountName, configValue);
                    }
                    else
                    {
                        configurationerrorProvider.SetError(_valueTextbox, "Please enter a vaild email address." + Environment.NewLine + "For example someone@contoso.com");
                        return false;
                    }

                    break;

                case "Mail Account Password":
                    configurationerrorProvider.SetError(_valueTextbox, "");
                    // The password is stored as entered, with any leading or trailing spaces.
                    new ContactManagerProxy().SetItemValue(AdObject.MailAccountPassword, _valueTextbox.Text);
                    break;

                case "Mail Server IP":
                    if (Regex.IsMatch(configValue, @"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$") ||
Regex.IsMatch(configValue, @"^http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?$"))
                    {
                        configurationerrorProvider.SetError(_valueTextbox, "");
                        new ContactManagerProxy().SetItemValue(AdObject.MailServerIP, configValue);
                    }
                    else
                    {
                        configurationerrorProvider.SetError(_valueTextbox, "Please enter a valid server IP address or url.");
                        return false;
                    }

                    break;

                case "OCS IP":
                    // IPv4 only: a URL that the Mail Server IP case would accept is rejected here.
                    if (Regex.IsMatch(configValue, @"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$"))
                    {
                        configurationerrorProvider.SetError(_valueTextbox, "");
                        new ContactManagerProxy().SetItemValue(AdObject.OCSIP, configValue);
                    }
                    else
                    {
                        configurationerrorProvider.SetError(_valueTextbox, "Please enter a valid IP address ");
                        return false;
                    }

                    break;

                // Any non-empty text is accepted and stored without validation.
                case "Mail Sender Name":
                    new ContactManagerProxy().SetItemValue(AdObject.MailSenderName, configValue);
                    break;
            }
            // Names not listed in the switch also reach this point and pass without any store
            // write.
            return true;
        }
        #endregion

        #region Vs Generated Code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed components are released when disposing is true; base.Dispose runs
            // either way.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }




        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._valueTextbox = new System.Windows.Forms.TextBox();
            this.ConfigurationValue = new System.Windows.Forms.Label();
            this._nameLabel = new System.Windows.Forms.Label();
            this.ConfigurationName = new System.Windows.Forms.Label();
            this.ConfigurationInfo = new System.Windows.Forms.GroupBox();
            this.configurationerrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.ConfigurationInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.configurationerrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _valueTextbox
            // 
            this._valueTextbox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._valueTextbox.Location = new System.Drawing.Point(66, 55);
            this._valueTextbox.MaxLength = 60;
            this._valueTextbox.Name = "_valueTextbox";
            this._valueTextbox.Size = new System.Drawing.Size(217, 21);
            this._valueTextbox.TabIndex = 8;
            this._valueTextbox.TextChanged += new System.EventHandler(this.ConfigurationValueTextbox_TextChanged);
            // 
            // ConfigurationValue
            // 
            this.ConfigurationValue.Location = new System.Drawing.Point(15, 55);
            this.ConfigurationValue.Name = "ConfigurationValue";
            this.ConfigurationValue.Size = new System.Drawing.Size(72, 23);
            this.ConfigurationValue.TabIndex = 7;
            this.ConfigurationValue.Text = "Value";
            this.ConfigurationValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _nameLabel
            // 
            this._nameLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._nameLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._nameLabel.Location = new System.Drawing.Point(66, 25);
            this._nameLabel.Name = "_nameLabel";
            this._nameLabel.Size = new System.Drawing.Size(217, 20);
            this._nameLabel.TabIndex = 6;
            this._nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConfigurationName
            // 
            this.ConfigurationName.Location = new System.Drawing.Point(15, 25);
            this.ConfigurationName.Name = "ConfigurationName";
            this.ConfigurationName.Size = new System.Drawing.Size(72, 23);
            this.ConfigurationName.TabIndex = 5;
            this.ConfigurationName.Text = "Name";
            this.ConfigurationName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConfigurationInfo
            // 
            this.ConfigurationInfo.Controls.Add(this._valueTextbox);
            this.ConfigurationInfo.Controls.Add(this._nameLabel);
            this.ConfigurationInfo.Controls.Add(this.ConfigurationValue);
            this.ConfigurationInfo.Controls.Add(this.ConfigurationName);
            this.ConfigurationInfo.Location = new System.Drawing.Point(9, 9);
            this.ConfigurationInfo.Name = "ConfigurationInfo";
            this.ConfigurationInfo.Size = new System.Drawing.Size(306, 89);
            this.ConfigurationInfo.TabIndex = 9;
            this.ConfigurationInfo.TabStop = false;
            this.ConfigurationInfo.Text = "Configuration Values";
            // 
            // configurationerrorProvider
            // 
            this.configurationerrorProvider.ContainerControl = this;
            // 
            // ConfigurationPropertiesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ConfigurationInfo);
            this.Name = "ConfigurationPropertiesControl";
            this.Size = new System.Drawing.Size(378, 121);
            this.ConfigurationInfo.ResumeLayout(false);
            this.ConfigurationInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.configurationerrorProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        #endregion



    }
}
