/*
 * Builds a fixed page with the program name, a hint from the form's resources and a 140-pixel
 * footer; nothing changes after construction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.manager
{
    /// <summary>
    /// Default page, shown while no card page is selected: the program name, a short hint and the
    /// footer with the logo.
    /// </summary>
    public class ManagerInfoView : InfoView
    {
        private Label label1;
        private Label lblHint;
        private ManagerInfoFooter footer;

        public ManagerInfoView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ManagerInfoView));
            this.label1 = new Label();
            this.lblHint = new Label();
            this.footer = new ManagerInfoFooter();
            this.SuspendLayout();
            this.label1.Dock = DockStyle.Top;
            this.label1.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.label1.Height = 30;
            this.label1.Name = "label1";
            this.label1.Text = Program.AppName;
            this.lblHint.Dock = DockStyle.Fill;
            this.lblHint.Name = "lblHint";
            resources.ApplyResources(this.lblHint, "lblHint");
            this.footer.Dock = DockStyle.Bottom;
            this.footer.Height = 140;
            this.footer.Name = "footer";
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.footer);
            this.Controls.Add(this.label1);
            this.Name = "ManagerInfoView";
            this.ResumeLayout(false);
        }
    }
}
