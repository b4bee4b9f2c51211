using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.card {
    /// <summary>
    /// Shown in place of private card contents until the user logs in; its button raises
    /// LoginButtonClick.
    /// </summary>
    public class NotLoggedInPanel : UserControl {
        public event EventHandler LoginButtonClick;

        public NotLoggedInPanel() {
            InitializeComponent();
        }

        private void bLogin_Click(object sender, EventArgs e) {
            if (LoginButtonClick != null) {
                LoginButtonClick(this, e);
            }
        }

        private Label lblInfo;
        private Button bLogin;

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NotLoggedInPanel));
            this.lblInfo = new Label();
            this.bLogin = new Button();
            this.SuspendLayout();
            this.lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblInfo.Location = new Point(3, 8);
            this.lblInfo.Size = new Size(300, 30);
            this.lblInfo.Name = "lblInfo";
            resources.ApplyResources(this.lblInfo, "lblInfo");
            this.bLogin.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bLogin.Location = new Point(309, 8);
            this.bLogin.Size = new Size(88, 23);
            this.bLogin.UseVisualStyleBackColor = true;
            this.bLogin.Name = "bLogin";
            resources.ApplyResources(this.bLogin, "bLogin");
            this.bLogin.Click += new EventHandler(this.bLogin_Click);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.bLogin);
            this.Size = new Size(400, 40);
            this.Name = "NotLoggedInPanel";
            this.ResumeLayout(false);
        }
    }
}
