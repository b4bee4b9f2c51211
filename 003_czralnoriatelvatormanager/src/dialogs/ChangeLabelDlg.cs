using System;
using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// Asks for a new label of a card object; Label is preset with the current one.
	/// </summary>
	public class ChangeLabelDlg : Form
	{
		private string original;

		/// <summary>
		/// An unchanged text gives back the label that was set, even a null one, so the caller
		/// sees no change.
		/// </summary>
		public string Label
		{
			get { return txtLabel.Text == (original ?? "") ? original : txtLabel.Text; }
			set { original = value; txtLabel.Text = value; }
		}

		public ChangeLabelDlg()
		{
			InitializeComponent();
		}

		private System.Windows.Forms.Label lblLabel;
		private TextBox txtLabel;
		private Button bOK;
		private Button bCancel;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblLabel = new System.Windows.Forms.Label();
			this.txtLabel = new TextBox();
			this.bOK = new Button();
			this.bCancel = new Button();
			this.SuspendLayout();
			// 
			// lblLabel
			// 
			this.lblLabel.AutoSize = true;
			this.lblLabel.Location = new Point(12, 15);
			this.lblLabel.Name = "lblLabel";
			this.lblLabel.Text = "Label:";
			// 
			// txtLabel
			// 
			this.txtLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtLabel.Location = new Point(70, 12);
			this.txtLabel.Name = "txtLabel";
			this.txtLabel.Size = new Size(290, 20);
			this.txtLabel.TabIndex = 0;
			// 
			// ChangeLabelDlg
			// 
			this.bOK.DialogResult = DialogResult.OK;
			this.Controls.Add(this.lblLabel);
			this.Controls.Add(this.txtLabel);
			DialogLayout.Finish(this, "Change label", new Size(372, 83), this.bOK, this.bCancel);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
