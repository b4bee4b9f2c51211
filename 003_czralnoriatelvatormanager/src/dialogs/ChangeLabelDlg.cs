using System;
using System.ComponentModel;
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

		private IContainer components;
		private System.Windows.Forms.Label lblLabel;
		private TextBox txtLabel;
		private Button bOK;
		private Button bCancel;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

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
			// bOK
			// 
			this.bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bOK.DialogResult = DialogResult.OK;
			this.bOK.Location = new Point(204, 48);
			this.bOK.Name = "bOK";
			this.bOK.Size = new Size(75, 23);
			this.bOK.TabIndex = 1;
			this.bOK.Text = "OK";
			this.bOK.UseVisualStyleBackColor = true;
			// 
			// bCancel
			// 
			this.bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bCancel.DialogResult = DialogResult.Cancel;
			this.bCancel.Location = new Point(285, 48);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new Size(75, 23);
			this.bCancel.TabIndex = 2;
			this.bCancel.Text = "Cancel";
			this.bCancel.UseVisualStyleBackColor = true;
			// 
			// ChangeLabelDlg
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new Size(372, 83);
			this.Controls.Add(this.lblLabel);
			this.Controls.Add(this.txtLabel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangeLabelDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Change label";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
