/*
 * Shows the configured PKCS#11 modules as a drop-down menu that a PkcsModuleSelector drives
 * through IPkcsModuleSelectorUI. Each module entry keeps its module id in Tag. Clicking an entry
 * asks the owner to load that module, and a fixed last entry asks it to make the current module
 * the default. The loaded module is shown checked and the default one in bold. SetSelectorOwner
 * must be called before any entry is clicked, because both click handlers use selectorOwner.
 */
using System;

using System.Windows.Forms;
using cz.ralnoria.telvator.pkcs11.Properties;

namespace cz.ralnoria.telvator.pkcs11.configuration
{
    public class PkcsModulesMenuItem : ToolStripMenuItem, IPkcsModuleSelectorUI
    {
        private PkcsModuleSelector selectorOwner;

        /// <summary>
        /// Created once and re-appended after every refill, so its click handler is attached only
        /// once.
        /// </summary>
        private ToolStripMenuItem mSetDef;

        private string setDefaultText = "";
        [System.ComponentModel.Localizable(true)]
        [System.ComponentModel.Category("Appearance")]
        public string SetDefaultText
        {
            get { return setDefaultText; }
            set
            {
                setDefaultText = value;
                // The constructor always creates mSetDef, so this setter can rely on it existing.
                mSetDef.Text = value;
            }
        }
        public PkcsModulesMenuItem()
            :
            base()
        {
            mSetDef = new ToolStripMenuItem(SetDefaultText);
            mSetDef.Click += new EventHandler(mSetDef_Click);
        }
        private void moduleItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            selectorOwner.LoadModule(item.Tag as string);
        }

        void mSetDef_Click(object sender, EventArgs e)
        {
            selectorOwner.SetCurrentModuleDefault();
        }

        #region IPkcsModuleSelectorUI Members

        public void FillModulesMenu(PkcsModuleSelector.ModuleCmbItem[] items, int defaultIndex)
        {
            // Clearing also detaches mSetDef, which is added back after the separator at the end
            // of the list.
            this.DropDownItems.Clear();
            for (int i = 0; i < items.Length; i++)
            {
                ToolStripMenuItem moduleItem = new ToolStripMenuItem(items[i].Name);
                moduleItem.Tag = items[i].Id;
                // A defaultIndex outside 0..items.Length-1, such as -1, leaves every entry in
                // regular type.
                if (defaultIndex == i)
                    moduleItem.Font = new System.Drawing.Font(moduleItem.Font, System.Drawing.FontStyle.Bold);
                moduleItem.Click += new EventHandler(moduleItem_Click);
                this.DropDownItems.Add(moduleItem);
            }
            this.DropDownItems.Add(new ToolStripSeparator());
            this.DropDownItems.Add(mSetDef);
        }

        public void SelectLoadedModule(string loadedModuleId)
        {
            foreach (ToolStripItem di in this.DropDownItems)
            {
                // Only module entries carry a string Tag. The separator and mSetDef are skipped by
                // this test.
                if (di is ToolStripMenuItem && di.Tag != null && di.Tag is string)
                {
                    ToolStripMenuItem tsmi = (ToolStripMenuItem)di;
                    if ((string)tsmi.Tag == loadedModuleId)
                        tsmi.Checked = true;
                    else
                        tsmi.Checked = false;
                }
            }
        }

        public void DefaultModuleChanged(string moduleId)
        {
            foreach (ToolStripItem di in this.DropDownItems)
            {
                if (di is ToolStripMenuItem && di.Tag != null && di.Tag is string)
                {
                    ToolStripMenuItem tsmi = (ToolStripMenuItem)di;
                    // Each new Font copies the current font with only its style replaced.
                    if ((string)tsmi.Tag == moduleId)
                        tsmi.Font = new System.Drawing.Font(tsmi.Font, System.Drawing.FontStyle.Bold);
                    else
                        tsmi.Font = new System.Drawing.Font(tsmi.Font, System.Drawing.FontStyle.Regular);
                }
            }
        }

        public void SetSelectorOwner(PkcsModuleSelector selectorOwner)
        {
            this.selectorOwner = selectorOwner;
        }
        #endregion
    }
}
