using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui {
    /// <summary>
    /// About box of an application: its title, version and copyright read from the assembly, and
    /// its large icon.
    /// </summary>
    public class AboutDlg : Form {
        public AboutDlg(Assembly assembly) {
            InitializeComponent();
            AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            lblTitle.Text = title != null ? title.Title : assembly.GetName().Name;
            lblVersion.Text = string.Format(lblVersion.Text, assembly.GetName().Version);
            lblCopyright.Text = copyright != null ? copyright.Copyright : "";
            Text = string.Format(Text, lblTitle.Text);
        }

        public Image LargeApplicationIcon {
            get { return picIcon.Image; }
            set { picIcon.Image = value; }
        }

        private PictureBox picIcon;
        private Label lblTitle;
        private Label lblVersion;
        private Label lblCopyright;
        private Button bOK;

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutDlg));
            this.picIcon = new PictureBox();
            this.lblTitle = new Label();
            this.lblVersion = new Label();
            this.lblCopyright = new Label();
            this.bOK = new Button();
            this.SuspendLayout();
            this.picIcon.Location = new Point(12, 12);
            this.picIcon.Size = new Size(64, 64);
            this.picIcon.SizeMode = PictureBoxSizeMode.Zoom;
            this.picIcon.Name = "picIcon";
            this.lblTitle.Location = new Point(90, 14);
            this.lblTitle.Size = new Size(250, 18);
            this.lblTitle.Font = new Font(this.Font, FontStyle.Bold);
            this.lblTitle.Name = "lblTitle";
            this.lblVersion.Location = new Point(90, 38);
            this.lblVersion.Size = new Size(250, 16);
            this.lblVersion.Name = "lblVersion";
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblCopyright.Location = new Point(90, 58);
            this.lblCopyright.Size = new Size(250, 30);
            this.lblCopyright.Name = "lblCopyright";
            this.bOK.Location = new Point(265, 96);
            this.bOK.Size = new Size(75, 23);
            this.bOK.DialogResult = DialogResult.OK;
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Name = "bOK";
            resources.ApplyResources(this.bOK, "bOK");
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bOK;
            this.ClientSize = new Size(352, 131);
            this.Controls.Add(this.picIcon);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.bOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "AboutDlg";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
    }
}
