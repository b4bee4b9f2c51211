/*
 * A modal Windows Forms dialog for editing a PKCS#11 module: the user types a name, picks a driver
 * from those marked as addable or removable, and fills in that driver's parameters in text boxes
 * built at run time. Each change of driver rebuilds the parameter panel and resizes the form,
 * starting from the size recorded right after InitializeComponent. OK is enabled only while the
 * name, the driver and every mandatory parameter are non-blank. When the form is shown, values
 * from DriverParams are copied into the matching boxes. Pressing OK replaces the contents of
 * DriverParams with the current box texts, keyed by parameter name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using cz.ralnoria.telvator.pkcs11.configuration;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// Dialog pro úpravu PKCS#11 modulu.
	/// </summary>
	public class PkcsModuleEditDlg : Form
	{
		/// <summary>
		/// Pixel gap between a text box and its browse button, and between the widest label and the
		/// text box column.
		/// </summary>
		private const int uiElemSpace = 6;
		/// <summary>
		/// Form size with no parameter rows, captured by SetEmptySize; every driver change restarts
		/// the layout from these values.
		/// </summary>
		private int EmptyHeight;
		private int EmptyWidth;
		/// <summary>
		/// Width of the form outside the parameter panel. Adding it to the width the panel needs
		/// gives the form width.
		/// </summary>
		private int EmptyWidthMinusPanel;
		/// <summary>
		/// Tag of a browse button: the dialog to open and the text box that receives the chosen
		/// path.
		/// </summary>
		private class OpenFileButtonTag
		{
			internal OpenFileDialog FileDlg;
			internal FolderBrowserDialog FolderDlg;
			internal TextBox Txt;

			internal OpenFileButtonTag(Pkcs11DriverUIParam p, TextBox txt)
			{
				// An empty filter means a folder is picked; any other filter means a file. Buttons
				// are only created for parameters whose filter is not null.
				if (p.SelectFileFilter == "")
				{
					FileDlg = null;
					FolderDlg = new FolderBrowserDialog();
					FolderDlg.ShowNewFolderButton = false;
					FolderDlg.Description = p.LocalizedName;
				}
				else
				{
					FolderDlg = null;
					FileDlg = new OpenFileDialog();
					FileDlg.DefaultExt = p.SelectDefaultExt;
					FileDlg.Filter = p.SelectFileFilter;
				}
				Txt = txt;
			}
		}

		/// <summary>
		/// Název modulu.
		/// </summary>
		public string ModuleName => txtName.Text;

		/// <summary>
		/// Název driveru.
		/// </summary>
		public string DriverName => cmbDriver.SelectedItem as string;

		/// <summary>
		/// Hodnoty parametrů driveru.
		/// </summary>
		public Dictionary<string, string> DriverParams;

		private IContainer components;
		private Button bOK;
		private Button bCancel;
		private ComboBox cmbDriver;
		private TextBox txtName;
		private Label label1;
		private Label label2;
		private Panel panDriverParams;
		private Label label3;

		/// <summary>
		/// Načte seznam driverů do combo boxu a vybere daný driver.
		/// </summary>
		/// <param name="selected">Vybraný driver</param>
		private void LoadDrivers(string selected)
		{
			Pkcs11Driver[] all = Pkcs11Drivers.All;
			cmbDriver.BeginUpdate();
			cmbDriver.Items.Clear();
			// If no listed driver matches selected, including when selected is null, index 0 is
			// chosen.
			int sel = 0;
			foreach (Pkcs11Driver p in all)
			{
				if (p.CanBeAddedOrRemoved)
				{
					int ind = cmbDriver.Items.Add(p.Name);
					if (p.Name == selected)
						sel = ind;
				}
			}
			// Setting SelectedIndex raises cmbDriver_SelectedIndexChanged, which builds the
			// parameter panel. That handler is already wired in InitializeComponent.
			if (cmbDriver.Items.Count > 0)
				cmbDriver.SelectedIndex = sel;
			cmbDriver.EndUpdate();
		}

		private void SetEmptySize()
		{
			EmptyHeight = this.Height;
			EmptyWidth = this.Width;

			EmptyWidthMinusPanel = this.Width - panDriverParams.Width;
		}

		public PkcsModuleEditDlg()
		{
			InitializeComponent();
			// This must run before LoadDrivers, because the selection LoadDrivers makes resizes
			// the form using these fields.
			SetEmptySize();
			LoadDrivers(null);
			DriverParams = new Dictionary<string, string>();
		}

		public PkcsModuleEditDlg(string name, string driver, Dictionary<string, string> initValues)
		{
			InitializeComponent();
			SetEmptySize();
			LoadDrivers(driver);
			txtName.Text = name;
			// The caller's dictionary itself is kept, so bOK_Click clears and refills that same
			// instance.
			DriverParams = initValues;
		}

		/// <summary>
		/// Index the panel was last built for, so a repeated event for the same index does not
		/// rebuild it.
		/// </summary>
		private int indexSelected = -1;
		private void cmbDriver_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbDriver.SelectedIndex != indexSelected)
			{
				indexSelected = cmbDriver.SelectedIndex;
				panDriverParams.Controls.Clear();
				panDriverParams.Height = 1;
				this.Height = EmptyHeight;
				if (cmbDriver.SelectedIndex != -1)
				{
					Pkcs11Driver d = Pkcs11Drivers.Get((string)cmbDriver.SelectedItem);
					int vpos = 0;
					int maxWidth = 0;
					foreach (Pkcs11DriverUIParam p in d.Params)
					{
						TextBox txtParam = new TextBox();
						Label lblParam = new Label();
						if (p.Mandatory)
							lblParam.Text = "* " + p.LocalizedName + ":";
						else
							lblParam.Text = p.LocalizedName + ":";
						txtParam.Tag = p;
						lblParam.Left = 0;
						lblParam.Top = vpos + 3;
						lblParam.Height = 13;
						lblParam.AutoSize = true;
						if (lblParam.PreferredWidth > maxWidth)
							maxWidth = lblParam.PreferredWidth;
						txtParam.Top = vpos;
						// Lines the parameter boxes up with txtName, converted to the panel's own
						// coordinates.
						txtParam.Left = txtName.Left - panDriverParams.Left;
						txtParam.Height = 20;
						if (p.SelectFileFilter != null)
						{
							Button btnParam = new Button();
							btnParam.Text = "...";
							btnParam.Width = 25;
							btnParam.Height = txtParam.Height;
							btnParam.Top = txtParam.Top;
							// Example: with txtName 200 px wide, the box is 200 - 25 - 6 = 169 px,
							// and the button starts 175 px from the box's left edge.
							txtParam.Width = txtName.Width - 25 - uiElemSpace;
							btnParam.Left = txtParam.Left + txtParam.Width + uiElemSpace;
							btnParam.Tag = new OpenFileButtonTag(p, txtParam);
							btnParam.Click += new EventHandler(btn_Click);
							btnParam.Anchor = AnchorStyles.Top | AnchorStyles.Right;
							panDriverParams.Controls.Add(btnParam);
						}
						else
							txtParam.Width = txtName.Width;
						txtParam.Anchor = AnchorStyles.Top | AnchorStyles.Right;
						txtParam.TextChanged += new EventHandler(txtChanged);
						if (p.InitValue != null)
							txtParam.Text = p.InitValue;
						panDriverParams.Controls.Add(lblParam);
						panDriverParams.Controls.Add(txtParam);
						// Each row is 26 px tall. With three parameters the panel is 78 px tall
						// and the form is EmptyHeight + 78.
						vpos = vpos + 26;
					}
					this.Height = EmptyHeight + vpos;
					panDriverParams.Height = vpos;

					int preferredPanelWidth = maxWidth + uiElemSpace + txtName.Width;

					// The form only grows wider than its empty width when the widest label plus
					// the text box column does not fit.
					if ((preferredPanelWidth + EmptyWidthMinusPanel) > EmptyWidth)
						this.Width = preferredPanelWidth + EmptyWidthMinusPanel;
					else
						this.Width = EmptyWidth;
				}
				// New mandatory boxes may start empty, so the OK state is re-evaluated.
				EnableDisableOk();
			}
		}

		private void btn_Click(object sender, EventArgs e)
		{
			OpenFileButtonTag buttonTag = ((Button)sender).Tag as OpenFileButtonTag;
			// A tag holds either a file dialog or a folder dialog, never both. The box is changed
			// only when the user confirms.
			if (buttonTag.FileDlg != null)
			{
				if (buttonTag.FileDlg.ShowDialog(this) == DialogResult.OK)
					buttonTag.Txt.Text = buttonTag.FileDlg.FileName;
			}
			else
				if (buttonTag.FolderDlg.ShowDialog(this) == DialogResult.OK)
				buttonTag.Txt.Text = buttonTag.FolderDlg.SelectedPath;
		}

		private void EnableDisableOk()
		{
			// Blank means empty after trimming whitespace. Parameter boxes are recognised by their
			// Pkcs11DriverUIParam tag.
			if ((txtName.Text.Trim().Length == 0) || (cmbDriver.SelectedIndex == -1))
			{
				bOK.Enabled = false;
				return;
			}
			foreach (Control c in panDriverParams.Controls)
			{
				if ((c is TextBox) && (c.Tag is Pkcs11DriverUIParam) && ((Pkcs11DriverUIParam)c.Tag).Mandatory && (((TextBox)c).Text.Trim().Length == 0))
				{
					bOK.Enabled = false;
					return;
				}
			}
			bOK.Enabled = true;
		}

		private void txtChanged(object sender, EventArgs e)
		{
			EnableDisableOk();
		}

		private void PkcsModuleEditDlg_Shown(object sender, EventArgs e)
		{
			foreach (Control c in panDriverParams.Controls)
			{
				// Overrides InitValue defaults with the values passed in. Parameters missing from
				// DriverParams keep their defaults.
				if ((c is TextBox) && (c.Tag is Pkcs11DriverUIParam))
				{
					string name = ((Pkcs11DriverUIParam)c.Tag).Name;
					if (DriverParams.ContainsKey(name))
						((TextBox)c).Text = DriverParams[name];
				}
			}
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			// bOK carries DialogResult.OK, so after this handler fills DriverParams the dialog
			// closes with OK.
			DriverParams.Clear();
			foreach (Control c in panDriverParams.Controls)
			{
				if ((c is TextBox) && (c.Tag is Pkcs11DriverUIParam))
				{
					string name = ((Pkcs11DriverUIParam)c.Tag).Name;
					DriverParams.Add(name, ((TextBox)c).Text);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Sizes, positions and texts come from the form's resources. Event handlers for OK, the
		/// driver list, the name box and Shown are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PkcsModuleEditDlg));
			this.bOK = new Button();
			this.bCancel = new Button();
			this.cmbDriver = new ComboBox();
			this.txtName = new TextBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.panDriverParams = new Panel();
			this.label3 = new Label();
			this.SuspendLayout();
			// 
			// bOK
			// 
			this.bOK.AccessibleDescription = null;
			this.bOK.AccessibleName = null;
			resources.ApplyResources(this.bOK, "bOK");
			this.bOK.BackgroundImage = null;
			this.bOK.DialogResult = DialogResult.OK;
			this.bOK.Font = null;
			this.bOK.Name = "bOK";
			this.bOK.UseVisualStyleBackColor = true;
			this.bOK.Click += new EventHandler(this.bOK_Click);
			// 
			// bCancel
			// 
			this.bCancel.AccessibleDescription = null;
			this.bCancel.AccessibleName = null;
			resources.ApplyResources(this.bCancel, "bCancel");
			this.bCancel.BackgroundImage = null;
			this.bCancel.DialogResult = DialogResult.Cancel;
			this.bCancel.Font = null;
			this.bCancel.Name = "bCancel";
			this.bCancel.UseVisualStyleBackColor = true;
			// 
			// cmbDriver
			// 
			this.cmbDriver.AccessibleDescription = null;
			this.cmbDriver.AccessibleName = null;
			resources.ApplyResources(this.cmbDriver, "cmbDriver");
			this.cmbDriver.BackgroundImage = null;
			this.cmbDriver.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbDriver.Font = null;
			this.cmbDriver.FormattingEnabled = true;
			this.cmbDriver.Name = "cmbDriver";
			this.cmbDriver.SelectedIndexChanged += new EventHandler(this.cmbDriver_SelectedIndexChanged);
			// 
			// txtName
			// 
			this.txtName.AccessibleDescription = null;
			this.txtName.AccessibleName = null;
			resources.ApplyResources(this.txtName, "txtName");
			this.txtName.BackgroundImage = null;
			this.txtName.Font = null;
			this.txtName.Name = "txtName";
			this.txtName.TextChanged += new EventHandler(this.txtChanged);
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			// 
			// panDriverParams
			// 
			this.panDriverParams.AccessibleDescription = null;
			this.panDriverParams.AccessibleName = null;
			resources.ApplyResources(this.panDriverParams, "panDriverParams");
			this.panDriverParams.BackgroundImage = null;
			this.panDriverParams.Font = null;
			this.panDriverParams.Name = "panDriverParams";
			// 
			// label3
			// 
			this.label3.AccessibleDescription = null;
			this.label3.AccessibleName = null;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Font = null;
			this.label3.Name = "label3";
			// 
			// PkcsModuleEditDlg
			// 
			this.AcceptButton = this.bOK;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.CancelButton = this.bCancel;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.cmbDriver);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.panDriverParams);
			this.Font = null;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PkcsModuleEditDlg";
			this.ShowInTaskbar = false;
			this.Shown += new EventHandler(this.PkcsModuleEditDlg_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
