namespace OCSCM.PL
{
	public partial class Configurations : System.Windows.Forms.Form
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configurations));
			this.configurationsControl1 = new OCSCM.PL.ConfigurationsControl();
			this.SuspendLayout();
			// 
			// configurationsControl1
			// 
			this.configurationsControl1.Location = new System.Drawing.Point(0, -2);
			this.configurationsControl1.Name = "configurationsControl1";
			this.configurationsControl1.Size = new System.Drawing.Size(369, 266);
			this.configurationsControl1.TabIndex = 0;
			// 
			// Configurations
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(425, 303);
			this.Controls.Add(this.configurationsControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Configurations";
			this.Text = " Configurations";
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components = null;
		private ConfigurationsControl configurationsControl1;
	}
}
