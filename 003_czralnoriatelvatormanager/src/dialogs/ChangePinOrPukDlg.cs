/*
 * Collects a current secret and a new one typed twice for one of three PIN/PUK operations.
 * SetLabels chooses the operation by its texts alone. The three password boxes share one
 * TextChanged handler that re-evaluates OK. OK closes through its own DialogResult, and the caller
 * then reads OriginalValue and NewValue. No length or character rules are checked here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.Properties;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// Asks for the current PIN or PUK and a new value typed twice. OK is enabled only when all
	/// three are filled in and both new values are the same.
	/// </summary>
	public class ChangePinOrPukDlg : Form
	{
		public string OriginalValue { get { return txtOriginal.Text; } }

		public string NewValue { get { return txtNew.Text; } }

		public ChangePinOrPukDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 0 changes the PIN (old PIN, new PIN), 1 unblocks the PIN (PUK, new PIN), 2 changes the
		/// PUK (old PUK, new PUK).
		/// </summary>
		public void SetLabels(int mode)
		{
			// A mode other than 0, 1 or 2 changes nothing. The title then stays the empty text
			// given in InitializeComponent, and the labels stay blank.
			switch (mode)
			{
				case 0:
					this.Text = Resources.lblChangePinTitle;
					lblText.Text = Resources.lblChangePinText;
					lblOriginal.Text = Resources.lblOriginalPin;
					lblNew.Text = Resources.lblNewPin;
					lblNewVerif.Text = Resources.lblNewPinVerif;
					break;
				case 1:
					this.Text = Resources.lblUnlockPinTitle;
					lblText.Text = Resources.lblUnlockPinText;
					lblOriginal.Text = Resources.lblPuk;
					lblNew.Text = Resources.lblNewPin;
					lblNewVerif.Text = Resources.lblNewPinVerif;
					break;
				case 2:
					this.Text = Resources.lblChangePukTitle;
					lblText.Text = Resources.lblChangePukText;
					lblOriginal.Text = Resources.lblOriginalPuk;
					lblNew.Text = Resources.lblNewPuk;
					lblNewVerif.Text = Resources.lblNewPukVerif;
					break;
			}
		}

		private void txt_TextChanged(object sender, EventArgs e)
		{
			// The comparison is exact: "1234" against "1234 " keeps OK disabled. The verify box
			// needs no length test of its own because it must equal the non-empty new value.
			bOK.Enabled = txtOriginal.Text.Length > 0 && txtNew.Text.Length > 0 && txtNew.Text == txtNewVerif.Text;
		}

		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.Label lblOriginal;
		private System.Windows.Forms.Label lblNew;
		private System.Windows.Forms.Label lblNewVerif;
		private TextBox txtOriginal;
		private TextBox txtNew;
		private TextBox txtNewVerif;
		private Button bOK;
		private Button bCancel;

		#region Windows Form Designer generated code

		/// <summary>
		/// Each box sits at x=170. Its label sits at x=12 and 3 pixels lower, so a box at top 60
		/// has its label at 63.
		/// </summary>
		private TextBox CreatePinBox(string name, int top, int tabIndex)
		{
			TextBox t = new TextBox();
			t.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			t.Location = new Point(170, top);
			t.Name = name;
			t.Size = new Size(190, 20);
			t.TabIndex = tabIndex;
			t.UseSystemPasswordChar = true;
			t.TextChanged += new EventHandler(this.txt_TextChanged);
			return t;
		}

		private System.Windows.Forms.Label CreateLabel(string name, int top)
		{
			System.Windows.Forms.Label l = new System.Windows.Forms.Label();
			l.AutoSize = true;
			l.Location = new Point(12, top + 3);
			l.Name = name;
			return l;
		}

		/// <summary>
		/// The boxes take tab indexes 0 to 2. DialogLayout gives each button the control count at
		/// the time it is added: 7 controls come first, so OK gets 7 and Cancel gets 8.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblText = new System.Windows.Forms.Label();
			this.lblOriginal = CreateLabel("lblOriginal", 60);
			this.txtOriginal = CreatePinBox("txtOriginal", 60, 0);
			this.lblNew = CreateLabel("lblNew", 90);
			this.txtNew = CreatePinBox("txtNew", 90, 1);
			this.lblNewVerif = CreateLabel("lblNewVerif", 120);
			this.txtNewVerif = CreatePinBox("txtNewVerif", 120, 2);
			this.bOK = new Button();
			this.bCancel = new Button();
			this.SuspendLayout();
			// 
			// lblText
			// 
			this.lblText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblText.Location = new Point(12, 9);
			this.lblText.Name = "lblText";
			this.lblText.Size = new Size(348, 40);
			// 
			// ChangePinOrPukDlg (SetLabels gives the title)
			// 
			this.bOK.DialogResult = DialogResult.OK;
			this.bOK.Enabled = false;
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.lblOriginal);
			this.Controls.Add(this.txtOriginal);
			this.Controls.Add(this.lblNew);
			this.Controls.Add(this.txtNew);
			this.Controls.Add(this.lblNewVerif);
			this.Controls.Add(this.txtNewVerif);
			DialogLayout.Finish(this, "", new Size(372, 193), this.bOK, this.bCancel);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
