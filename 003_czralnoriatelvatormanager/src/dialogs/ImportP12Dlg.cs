using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// Asks for a PKCS#12 file and its password and reads from it the RSA key pair and the DER
	/// certificate to be written to the card. OK is returned only when the file was read.
	/// </summary>
	public class ImportP12Dlg : Form
	{
		private PrivateKeyMaterial privateKey;
		private PublicKeyMaterial publicKey;
		private byte[] encodedCertificate;

		public string FilePath
		{
			set { txtPath.Text = value; }
		}

		public PrivateKeyMaterial PrivateKey { get { return privateKey; } }

		public PublicKeyMaterial PublicKey { get { return publicKey; } }

		/// <summary>
		/// The certificate of the key, DER encoded.
		/// </summary>
		public byte[] EncodedCertificate { get { return encodedCertificate; } }

		public ImportP12Dlg()
		{
			InitializeComponent();
			txtPath.Filter = Resources.fileFilterPfx;
		}

		/// <summary>
		/// Reads the first key entry that holds an RSA private key together with its certificate.
		/// A file that is no PKCS#12 gives exPfxFormatInvalid, a store that cannot be opened with
		/// the password exPfxPasswordWrong, and a store without such a key exPfxNoImportableKey.
		/// </summary>
		private static void ReadPkcs12(byte[] data, string password, out PrivateKeyMaterial privateKey,
			out PublicKeyMaterial publicKey, out byte[] encodedCertificate)
		{
			try
			{
				Pfx.GetInstance(Asn1Object.FromByteArray(data));
			}
			catch
			{
				throw new Exception(Resources.exPfxFormatInvalid);
			}
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			try
			{
				store.Load(new MemoryStream(data), password.ToCharArray());
			}
			catch
			{
				throw new Exception(Resources.exPfxPasswordWrong);
			}
			foreach (string alias in store.Aliases)
			{
				if (!store.IsKeyEntry(alias))
					continue;
				RsaPrivateCrtKeyParameters k = store.GetKey(alias).Key as RsaPrivateCrtKeyParameters;
				X509CertificateEntry c = store.GetCertificate(alias);
				RsaKeyParameters certKey = c == null ? null : c.Certificate.GetPublicKey() as RsaKeyParameters;
				if (k == null || certKey == null || !k.Modulus.Equals(certKey.Modulus))
					continue;
				// Without a key usage extension the key may do everything; otherwise signing follows
				// digitalSignature/nonRepudiation and key exchange keyEncipherment/dataEncipherment.
				bool[] keyUsage = c.Certificate.GetKeyUsage();
				bool sign = keyUsage == null || keyUsage[0] || keyUsage[1];
				bool exchange = keyUsage == null || keyUsage[2] || keyUsage[3];

				privateKey = new PrivateKeyMaterial();
				privateKey.Modulus = k.Modulus.ToByteArrayUnsigned();
				privateKey.PrivateExponent = k.Exponent.ToByteArrayUnsigned();
				privateKey.PublicExponent = k.PublicExponent.ToByteArrayUnsigned();
				privateKey.P = k.P.ToByteArrayUnsigned();
				privateKey.Q = k.Q.ToByteArrayUnsigned();
				privateKey.DP = k.DP.ToByteArrayUnsigned();
				privateKey.DQ = k.DQ.ToByteArrayUnsigned();
				privateKey.QInv = k.QInv.ToByteArrayUnsigned();
				privateKey.Sign = sign;
				privateKey.Decrypt = privateKey.Unwrap = exchange;

				publicKey = new PublicKeyMaterial();
				publicKey.Modulus = privateKey.Modulus;
				publicKey.PublicExponent = privateKey.PublicExponent;
				publicKey.Verify = sign;
				publicKey.Encrypt = publicKey.Wrap = exchange;

				encodedCertificate = c.Certificate.GetEncoded();
				return;
			}
			throw new Exception(Resources.exPfxNoImportableKey);
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			try
			{
				ReadPkcs12(File.ReadAllBytes(txtPath.Text), txtPass.Text, out privateKey, out publicKey, out encodedCertificate);
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				// The dialog stays open, so the path or the password can be corrected.
				Program.ShowError(this, ex.Message);
				txtPass.SelectAll();
				txtPass.Focus();
			}
		}

		private void txtPath_TextChanged(object sender, EventArgs e)
		{
			bOK.Enabled = txtPath.Text.Trim().Length > 0;
		}

		private void ImportP12Dlg_Shown(object sender, EventArgs e)
		{
			// A file given in advance (a dropped file) only needs its password.
			if (txtPath.Text.Length > 0)
				txtPass.Focus();
		}

		private System.Windows.Forms.Label lblFile;
		private OpenFileTextBox txtPath;
		private System.Windows.Forms.Label lblPass;
		private TextBox txtPass;
		private Button bOK;
		private Button bCancel;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblFile = new System.Windows.Forms.Label();
			this.txtPath = new OpenFileTextBox();
			this.lblPass = new System.Windows.Forms.Label();
			this.txtPass = new TextBox();
			this.bOK = new Button();
			this.bCancel = new Button();
			this.SuspendLayout();
			// 
			// lblFile
			// 
			this.lblFile.AutoSize = true;
			this.lblFile.Location = new Point(12, 15);
			this.lblFile.Name = "lblFile";
			this.lblFile.Text = "PKCS#12 file:";
			// 
			// txtPath
			// 
			this.txtPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtPath.FileOperation = "Open";
			this.txtPath.Location = new Point(100, 12);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new Size(300, 23);
			this.txtPath.TabIndex = 0;
			this.txtPath.TextChanged += new EventHandler(this.txtPath_TextChanged);
			// 
			// lblPass
			// 
			this.lblPass.AutoSize = true;
			this.lblPass.Location = new Point(12, 48);
			this.lblPass.Name = "lblPass";
			this.lblPass.Text = "Password:";
			// 
			// txtPass
			// 
			this.txtPass.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtPass.Location = new Point(100, 45);
			this.txtPass.Name = "txtPass";
			this.txtPass.Size = new Size(300, 20);
			this.txtPass.TabIndex = 1;
			this.txtPass.UseSystemPasswordChar = true;
			// 
			// ImportP12Dlg
			// 
			this.bOK.Enabled = false;
			this.bOK.Click += new EventHandler(this.bOK_Click);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.lblPass);
			this.Controls.Add(this.txtPass);
			DialogLayout.Finish(this, "Import PKCS#12", new Size(412, 117), this.bOK, this.bCancel);
			this.Shown += new EventHandler(this.ImportP12Dlg_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
