using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui {
    /// <summary>
    /// Certificate viewer used where X509Certificate2UI is not implemented (Mono): the fields of
    /// the certificate in a table.
    /// </summary>
    public class ViewCertificateOKSCrypt : Form {
        private readonly ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewCertificateOKSCrypt));

        public static void DisplayCertificate(X509Certificate2 cert, IWin32Window owner) {
            using (ViewCertificateOKSCrypt dlg = new ViewCertificateOKSCrypt(cert)) {
                dlg.ShowDialog(owner);
            }
        }

        /// <summary>
        /// X509Certificate2UI throws NotImplementedException on Mono; the table viewer is shown then.
        /// </summary>
        internal static void Display(X509Certificate2 cert, Control owner) {
            try {
                X509Certificate2UI.DisplayCertificate(cert, owner.Handle);
            } catch (NotImplementedException) {
                DisplayCertificate(cert, owner);
            }
        }

        private ViewCertificateOKSCrypt(X509Certificate2 cert) {
            InitializeComponent();
            Add("fieldSubject", cert.Subject);
            Add("fieldIssuer", cert.Issuer);
            Add("fieldValidFrom", cert.NotBefore.ToString());
            Add("fieldValidTo", cert.NotAfter.ToString());
            Add("fieldSerial", cert.SerialNumber);
            Add("fieldVersion", "V" + cert.Version);
            Add("fieldSignature", cert.SignatureAlgorithm.FriendlyName);
            RSA rsa = cert.GetRSAPublicKey();
            Add("fieldPublicKey", cert.PublicKey.Oid.FriendlyName + (rsa != null ? " (" + rsa.KeySize + " bits)" : ""));
            Add("fieldThumbprint", cert.Thumbprint);
            foreach (X509Extension ext in cert.Extensions) {
                fields.AddPropAlways(ext.Oid.FriendlyName ?? ext.Oid.Value, ext.Format(false));
            }
            fields.AutoSizeColumns();
        }

        private void Add(string key, string value) {
            fields.AddPropAlways(resources.GetString(key), value);
        }

        private InfoTable fields;
        private InfoTableColumn colField;
        private InfoTableColumn colValue;
        private Button bOK;

        private void InitializeComponent() {
            this.fields = new InfoTable();
            this.colField = new InfoTableColumn();
            this.colValue = new InfoTableColumn();
            this.bOK = new Button();
            this.SuspendLayout();
            this.fields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.fields.Columns.AddRange(new InfoTableColumn[] { this.colField, this.colValue });
            this.fields.CopyWholeRow = false;
            this.fields.Location = new Point(12, 12);
            this.fields.Size = new Size(456, 300);
            this.fields.Name = "fields";
            resources.ApplyResources(this.colField, "colField");
            this.colField.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AllTextVisible;
            resources.ApplyResources(this.colValue, "colValue");
            this.bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bOK.Location = new Point(393, 322);
            this.bOK.Size = new Size(75, 23);
            this.bOK.DialogResult = DialogResult.OK;
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Name = "bOK";
            resources.ApplyResources(this.bOK, "bOK");
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bOK;
            this.ClientSize = new Size(480, 357);
            this.Controls.Add(this.fields);
            this.Controls.Add(this.bOK);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "ViewCertificateOKSCrypt";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
    }
}
