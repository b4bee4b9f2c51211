/*
 * Edits a working copy of the PKCS#11 module configuration loaded in the constructor. Add, Edit,
 * Delete and Set as default change only that copy, then call FillList to rebuild the rows and
 * button states. OK saves the copy only when it reports a change, then informs the user. Cancel
 * leaves the copy unsaved. The default shown and set here is the one kept under the "manager" id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using cz.ralnoria.telvator.pkcs11.configuration;
using cz.ralnoria.telvator.manager.Properties;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// Settings of the PKCS#11 modules: the configured modules are added and edited through
	/// PkcsModuleEditDlg, deleted, and one is made the manager's default. OK saves
	/// p11modules.conf, which the caller then reads again.
	/// </summary>
	public class SettingsDlg : Form
	{
		/// <summary>
		/// The application id under which the manager keeps its default module.
		/// </summary>
		private const string ApplicationId = "manager";

		/// <summary>
		/// This copy is held for the dialog's lifetime; every handler changes it in memory only.
		/// </summary>
		private Pkcs11ModulesConfig config;

		public SettingsDlg()
		{
			InitializeComponent();
			config = Pkcs11ModulesConfig.Load();
			FillList(null);
		}

		private void FillList(string selectId)
		{
			// The default id is read once per fill. Each row compares its id with it, so at most
			// one row is marked as the default.
			string defaultId = config.GetDefaultModuleId(ApplicationId);
			lstModules.BeginUpdate();
			lstModules.Items.Clear();
			foreach (string id in config.ModuleIDs)
			{
				ListViewItem item = new ListViewItem(config.GetModuleName(id));
				item.Tag = id;
				item.SubItems.Add(config.GetDriver(id));
				item.SubItems.Add(id == defaultId ? Resources.colDefMod : Resources.colNoDefMod);
				lstModules.Items.Add(item);
				// Passing an id keeps the row just added or edited selected. With null, nothing is
				// selected, so EnableButtons disables Edit, Delete and Default.
				if (id == selectId)
					item.Selected = true;
			}
			lstModules.EndUpdate();
			EnableButtons();
		}

		private string SelectedId
		{
			// This is null unless exactly one row is selected; MultiSelect is off, so there is at
			// most one.
			get { return lstModules.SelectedItems.Count == 1 ? (string)lstModules.SelectedItems[0].Tag : null; }
		}

		/// <summary>
		/// A module of a built-in driver (the TelvaTor one) can neither be edited nor deleted, as
		/// the edit dialog offers only the drivers that can be added.
		/// </summary>
		private void EnableButtons()
		{
			string id = SelectedId;
			// When no id is selected, or Get yields no driver for the stored name, Edit and Delete
			// stay disabled.
			Pkcs11Driver d = id == null ? null : Pkcs11Drivers.Get(config.GetDriver(id));
			bool canChange = d != null && d.CanBeAddedOrRemoved;
			bEdit.Enabled = canChange;
			bDelete.Enabled = canChange;
			// The current default row keeps this button disabled, since setting it again would
			// change nothing.
			bDefault.Enabled = id != null && id != config.GetDefaultModuleId(ApplicationId);
		}

		private void lstModules_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableButtons();
		}

		private void bAdd_Click(object sender, EventArgs e)
		{
			PkcsModuleEditDlg dlg = new PkcsModuleEditDlg();
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			// Add returns the new module's id. That id then receives the driver parameters and is
			// selected again by FillList.
			string id = config.Add(dlg.ModuleName, dlg.DriverName);
			config.SetDriverParams(id, dlg.DriverParams);
			FillList(id);
		}

		private void bEdit_Click(object sender, EventArgs e)
		{
			string id = SelectedId;
			// Double-clicking the list also lands here, with no selection or on a built-in module.
			// This check stops the edit in those cases.
			if (!bEdit.Enabled)
				return;
			PkcsModuleEditDlg dlg = new PkcsModuleEditDlg(config.GetModuleName(id), config.GetDriver(id), config.GetDriverParams(id));
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			config.SetModuleName(id, dlg.ModuleName);
			config.SetDriver(id, dlg.DriverName);
			config.SetDriverParams(id, dlg.DriverParams);
			FillList(id);
		}

		private void bDelete_Click(object sender, EventArgs e)
		{
			// This handler only runs with a single removable module selected, because the button
			// is disabled otherwise. The question comes before any change to the copy.
			if (MessageBox.Show(this, Resources.msgDeleteP11ModQuestion, Program.AppName,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			// Remove also clears the defaults that pointed at the module.
			config.Remove(SelectedId);
			// Afterwards no row is selected, so Edit, Delete and Default stay disabled until a row
			// is picked.
			FillList(null);
		}

		private void bDefault_Click(object sender, EventArgs e)
		{
			string id = SelectedId;
			config.SetDefaultModuleId(ApplicationId, id);
			FillList(id);
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			// bOK carries DialogResult.OK, so the dialog closes after this handler whether or not
			// anything was saved.
			if (config.Changed)
			{
				config.Save();
				MessageBox.Show(this, Resources.msgPkcsModuleConfigChanged, Program.AppName,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private ListView lstModules;
		private ColumnHeader colName;
		private ColumnHeader colDriver;
		private ColumnHeader colDefault;
		private Button bAdd;
		private Button bEdit;
		private Button bDelete;
		private Button bDefault;
		private Button bOK;
		private Button bCancel;

		#region Windows Form Designer generated code

		private Button CreateButton(string name, string text, int top, int tabIndex, EventHandler click)
		{
			Button b = new Button();
			// The side buttons stand at x=380, right of the list that spans 12 to 368. Their tops
			// run 12, 41, 70 and 99, each 29 pixels below the one before.
			b.Location = new Point(380, top);
			b.Name = name;
			b.Size = new Size(100, 23);
			b.TabIndex = tabIndex;
			b.Text = text;
			b.UseVisualStyleBackColor = true;
			b.Click += click;
			return b;
		}

		private void InitializeComponent()
		{
			this.lstModules = new ListView();
			this.colName = new ColumnHeader();
			this.colDriver = new ColumnHeader();
			this.colDefault = new ColumnHeader();
			this.bAdd = CreateButton("bAdd", "Add...", 12, 1, new EventHandler(this.bAdd_Click));
			this.bEdit = CreateButton("bEdit", "Edit...", 41, 2, new EventHandler(this.bEdit_Click));
			this.bDelete = CreateButton("bDelete", "Delete", 70, 3, new EventHandler(this.bDelete_Click));
			this.bDefault = CreateButton("bDefault", "Set as default", 99, 4, new EventHandler(this.bDefault_Click));
			this.bOK = new Button();
			this.bCancel = new Button();
			this.SuspendLayout();
			// 
			// lstModules
			// 
			this.lstModules.Columns.AddRange(new ColumnHeader[] { this.colName, this.colDriver, this.colDefault });
			this.lstModules.FullRowSelect = true;
			this.lstModules.HideSelection = false;
			this.lstModules.Location = new Point(12, 12);
			this.lstModules.MultiSelect = false;
			this.lstModules.Name = "lstModules";
			this.lstModules.Size = new Size(356, 200);
			this.lstModules.TabIndex = 0;
			this.lstModules.View = View.Details;
			this.lstModules.SelectedIndexChanged += new EventHandler(this.lstModules_SelectedIndexChanged);
			this.lstModules.DoubleClick += new EventHandler(this.bEdit_Click);
			this.colName.Text = "Module";
			this.colName.Width = 170;
			this.colDriver.Text = "Driver";
			this.colDriver.Width = 90;
			this.colDefault.Text = "Default";
			this.colDefault.Width = 90;
			// 
			// SettingsDlg
			// 
			this.bOK.DialogResult = DialogResult.OK;
			this.bOK.Click += new EventHandler(this.bOK_Click);
			this.Controls.Add(this.lstModules);
			this.Controls.Add(this.bAdd);
			this.Controls.Add(this.bEdit);
			this.Controls.Add(this.bDelete);
			this.Controls.Add(this.bDefault);
			DialogLayout.Finish(this, "PKCS#11 modules", new Size(492, 261), this.bOK, this.bCancel);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
