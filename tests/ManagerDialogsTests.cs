/*
 * Drives the card operations behind the manager's dialogs through reflection, calling each private
 * procedure with a filled private parameter object and rethrowing the inner exception so that
 * asserts see the real error type. Each test gets a fresh card and a temporary HOME folder; the
 * constructor finds the one slot with a token and logs in, and Dispose unloads the module, removes
 * the card and restores HOME. Key material is made with BouncyCastle as an RSA key, a self-signed
 * certificate and a PKCS#12 file, and the file passes through the dialog's own reader before
 * import. After each operation the card is read again, so the asserts check what the card holds
 * and not objects kept in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.manager.dialogs;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.pkcs11.configuration;
using cz.ralnoria.telvator.utils.card;
using cz.ralnoria.telvator.utils.gui;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace cz.ralnoria.telvator.tests
{
	/// <summary>
	/// The card operations behind the manager's dialogs (PKCS#12, certificate and data object
	/// import, export, backup and restore, labels, deletion, the default certificate, PIN and PUK,
	/// PKCS#11 module settings), run through the card code that the dialogs' OK paths call (the
	/// operation procedures that CardOperationDlg runs), with the values the dialogs give, against
	/// a card made by stubs/make-card.sh behind the stand-in module.
	/// </summary>
	[Collection("stub card")]
	public class ManagerDialogsTests : IDisposable
	{
		private const string Pin = StubCard.Pin, Puk = StubCard.Puk;
		/// <summary>
		/// A unique folder per test instance, used as HOME so that saved settings and exported
		/// files stay out of the real home and are deleted in Dispose.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "mgrdlg-" + Guid.NewGuid().ToString("N"));
		private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
		private readonly StubCard stubCard = new StubCard();
		/// <summary>
		/// Field initializers run in textual order, so the card exists before the module is loaded,
		/// and the constructor then asks the module for slots.
		/// </summary>
		private readonly Pkcs11Module module = StubCard.Load();
		private readonly Slot slot;
		private CardInfoFull card;

		public ManagerDialogsTests()
		{
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("HOME", dir);
			// Single requires exactly one slot with a token present.
			slot = module.GetSlotList(true).Single();
			card = Reload(true);
		}

		public void Dispose()
		{
			// Torn down in reverse order of creation: module, card, HOME, then the folder and
			// everything in it.
			module.Dispose();
			stubCard.Dispose();
			Environment.SetEnvironmentVariable("HOME", oldHome);
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Reads the card again, as the manager does after a card event.
		/// </summary>
		private CardInfoFull Reload(bool login)
		{
			// The cast requires the card to be read as a full one; with login false the test sees
			// what the card shows without a session.
			CardInfoFull c = (CardInfoFull)CardInfo.ReadCard(slot);
			c.Load();
			if (login)
				c.Login(Pin);
			return c;
		}

		/// <summary>
		/// Runs a private operation procedure, as CardOperationDlg does, and rethrows its error.
		/// </summary>
		private static void Run(object target, string proc, object param)
		{
			try
			{
				// Each procedure takes exactly one argument, which is null for procedures that
				// need none.
				target.GetType().GetMethod(proc, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new[] { param });
			}
			catch (TargetInvocationException e)
			{
				// Capture keeps the inner exception's stack trace, and asserts on type see, for
				// example, InvalidOperationException and not TargetInvocationException.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>
		/// Fills the private parameter class that a procedure takes.
		/// </summary>
		private static object Param(Type owner, string type, params object[] namesAndValues)
		{
			// Arguments alternate name and value, so they must come in even numbers: "AppId",
			// "app", "Label", "" sets field AppId to "app" and Label to "".
			Type t = owner.GetNestedType(type, BindingFlags.NonPublic);
			// The true flag allows a non-public constructor of the nested type.
			object p = Activator.CreateInstance(t, true);
			for (int i = 0; i < namesAndValues.Length; i += 2)
				t.GetField((string)namesAndValues[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(p, namesAndValues[i + 1]);
			return p;
		}

		private static AsymmetricCipherKeyPair NewKey()
		{
			RsaKeyPairGenerator g = new RsaKeyPairGenerator();
			// 1024 bits, which the import test later checks as PubSize.
			g.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
			return g.GenerateKeyPair();
		}

		private static BcCertificate NewCert(AsymmetricCipherKeyPair key, string cn)
		{
			X509V3CertificateGenerator g = new X509V3CertificateGenerator();
			X509Name name = new X509Name("CN=" + cn);
			// Issuer and subject are the same and the key signs its own certificate, which is
			// valid from one day ago for one year.
			g.SetSerialNumber(BigInteger.One);
			g.SetIssuerDN(name);
			g.SetSubjectDN(name);
			g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			g.SetNotAfter(DateTime.UtcNow.AddYears(1));
			g.SetPublicKey(key.Public);
			return g.Generate(new Asn1SignatureFactory("SHA256WITHRSA", key.Private));
		}

		private static byte[] NewPfx(AsymmetricCipherKeyPair key, BcCertificate cert, string password)
		{
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			// Without a key only a certificate entry is stored, giving a file with no key to
			// import, which the third dialog error needs.
			if (key != null)
				store.SetKeyEntry("key", new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(cert) });
			else
				store.SetCertificateEntry("cert", new X509CertificateEntry(cert));
			MemoryStream ms = new MemoryStream();
			store.Save(ms, password.ToCharArray(), new SecureRandom());
			return ms.ToArray();
		}

		/// <summary>
		/// What ImportP12Dlg reads from the file on OK: private key, public key, DER certificate.
		/// </summary>
		private static object[] ReadPfx(byte[] pfx, string password)
		{
			// ReadPkcs12 fills its last three parameters as out values; Invoke writes them back
			// into args, so positions 2 to 4 hold the private key, public key and DER certificate.
			object[] args = { pfx, password, null, null, null };
			try
			{
				typeof(ImportP12Dlg).GetMethod("ReadPkcs12", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return args.Skip(2).ToArray();
		}

		/// <summary>
		/// Imports a key pair and its certificate as CardInfoFull.ImportPkcs12 does after the dialog.
		/// </summary>
		private CardPkiObject ImportPfx(AsymmetricCipherKeyPair key, BcCertificate cert)
		{
			object[] material = ReadPfx(NewPfx(key, cert, "secret"), "secret");
			Run(card, "ImportPkcs12Proc", Param(typeof(CardInfoFull), "ImportPkcs12Param", "PrivateKey", material[0], "PublicKey", material[1], "X509", material[2]));
			card = Reload(true);
			// Matched by subject, since earlier imports in the same test leave other key pairs on
			// the card.
			return card.PkiObjects.Values.Single(o => o.X509Cert != null && o.X509Cert.Subject == cert.SubjectDN.ToString());
		}

		private CardDataObject ImportData(string appId, string label, byte[] data, bool isPrivate)
		{
			// ReservedSize -1 is what the import wizard gives when the card keeps no reserved
			// size.
			Run(card, "CreateDAOProc", Param(typeof(CardInfoFull), "CreateDAOParam", "AppId", appId, "Label", label, "Data", data, "IsPrivate", isPrivate, "ReservedSize", -1));
			card = Reload(true);
			// Single requires the application ID to be unique on the card.
			return card.DataObjects.Values.Single(d => d.Info.AppId == appId);
		}

		private static byte[] ReadData(CardDataObject d)
		{
			// Run discards any return value, so the bytes come back through the private data field
			// that the procedure fills.
			object v = Param(typeof(CardDataObject), "DOValue");
			Run(d, "ReadDataProc", v);
			return (byte[])v.GetType().GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(v);
		}

		[Fact]
		public void Pkcs12IsImportedAsOneKeyPairWithItsCertificate()
		{
			AsymmetricCipherKeyPair key = NewKey();
			BcCertificate cert = NewCert(key, "Imported");
			byte[] pfx = NewPfx(key, cert, "secret");
			// The three errors of the dialog.
			Assert.Equal(cz.ralnoria.telvator.manager.Properties.Resources.exPfxFormatInvalid, Assert.ThrowsAny<Exception>(() => ReadPfx(new byte[] { 1, 2, 3 }, "secret")).Message);
			Assert.Equal(cz.ralnoria.telvator.manager.Properties.Resources.exPfxPasswordWrong, Assert.ThrowsAny<Exception>(() => ReadPfx(pfx, "wrong")).Message);
			Assert.Equal(cz.ralnoria.telvator.manager.Properties.Resources.exPfxNoImportableKey, Assert.ThrowsAny<Exception>(() => ReadPfx(NewPfx(null, cert, "secret"), "secret")).Message);

			CardPkiObject o = ImportPfx(key, cert);
			Assert.NotNull(o.PrKey);
			Assert.NotNull(o.PubKey);
			Assert.Equal(cert.GetEncoded(), o.X509Cert.RawData);
			Assert.Equal(1024, o.PubSize);
			Assert.True(o.CompareModulus(o.X509Cert, false));
		}

		[Fact]
		public void CertificateGoesIntoItsKeyPairAndAnotherKeysCertificateIsRefused()
		{
			AsymmetricCipherKeyPair key = NewKey();
			BcCertificate cert = NewCert(key, "Own");
			CardPkiObject o = ImportPfx(key, cert);
			// Deleting only the certificate leaves the key pair under the same Id, which is looked
			// up after the reload.
			Run(o, "DeleteCertProc", null);
			card = Reload(true);
			CardPkiObject keys = card.PkiObjects[o.Id];
			Assert.Null(keys.Cert);

			// ImportCertificate refuses a certificate whose modulus differs (exCertModulusDiffer).
			Assert.False(keys.CompareModulus(new X509Certificate2(NewCert(NewKey(), "Other").GetEncoded()), true));
			X509Certificate2 own = new X509Certificate2(cert.GetEncoded());
			Assert.True(keys.CompareModulus(own, true));
			// ImportCertProc takes the certificate itself as its parameter, not a parameter
			// object.
			Run(keys, "ImportCertProc", own);
			card = Reload(true);
			Assert.Equal(cert.GetEncoded(), card.PkiObjects[o.Id].X509Cert.RawData);
			Assert.NotNull(card.PkiObjects[o.Id].PrKey);
		}

		[Fact]
		public void ExportedCertificateIsTheCardsDer()
		{
			AsymmetricCipherKeyPair key = NewKey();
			BcCertificate cert = NewCert(key, "Exported");
			CardPkiObject o = ImportPfx(key, cert);
			// CardPkiObject.ExportCertificate hands X509Cert.RawData to CertExportDialog, whose OK
			// writes it to the chosen file.
			string file = Path.Combine(dir, "exported.cer");
			using (CertExportDialog dlg = new CertExportDialog { BinaryData = o.X509Cert.RawData })
			{
				dlg.Controls.OfType<SaveFileTextBox>().Single().Text = file;
				// Shown first because PerformClick raises Click only for a button that can be
				// selected, which needs a visible form.
				dlg.Show();
				dlg.Controls.OfType<Button>().Single(b => b.Name == "bOK").PerformClick();
				Assert.Equal(DialogResult.OK, dlg.DialogResult);
			}
			Assert.Equal(cert.GetEncoded(), new X509Certificate2(file).RawData);
		}

		[Fact]
		public void DefaultCertificateIsSetAndKeptOnTheCard()
		{
			AsymmetricCipherKeyPair first = NewKey(), key = NewKey();
			ImportPfx(first, NewCert(first, "First"));
			CardPkiObject second = ImportPfx(key, NewCert(key, "Second"));
			Assert.True(card.SupportsSetDefaultCertificate);
			Run(second, "SetAsDefaultCertificateProc", null);
			Assert.True(card.DefaultCertificate == second.Id);
			// Read again without login, so the default is shown to be stored on the card.
			Assert.True(Reload(false).DefaultCertificate == second.Id);
		}

		[Fact]
		public void CertificateOnlyCertificateWithKeysAndKeyPairAreDeleted()
		{
			AsymmetricCipherKeyPair k1 = NewKey(), k2 = NewKey();
			CardPkiObject a = ImportPfx(k1, NewCert(k1, "A"));
			CardPkiObject b = ImportPfx(k2, NewCert(k2, "B"));
			a = card.PkiObjects[a.Id];
			// A key pair with a certificate is refused before anything is deleted.
			Assert.Throws<InvalidOperationException>(() => Run(a, "DeleteKeyPairProc", null));

			Run(a, "DeleteCertProc", null);
			card = Reload(true);
			Assert.Null(card.PkiObjects[a.Id].Cert);
			Assert.NotNull(card.PkiObjects[a.Id].PubKey);
			// Deleting the key pair now succeeds because its certificate is gone; DeletePkiProc
			// then removes B's certificate and keys in one call.
			Run(card.PkiObjects[a.Id], "DeleteKeyPairProc", null);
			Run(card.PkiObjects[b.Id], "DeletePkiProc", null);
			Assert.Empty(Reload(true).PkiObjects);
		}

		[Fact]
		public void KeySlotsShowTheCardsKeysAlsoAfterARestartBeforeLogin()
		{
			// Sums the used key slots over all key sizes; Value unwraps the nullable slot info.
			Func<CardInfoFull, int> used = c => c.Memory.KeySlots.Value.DifferentSizes.Values.Sum(k => k.Used);
			AsymmetricCipherKeyPair key = NewKey();
			CardPkiObject o = ImportPfx(key, NewCert(key, "Slots"));
			Assert.Equal(1, used(card));
			// A restart of the manager on the same card, which is not logged in.
			module.Dispose();
			using (Pkcs11Module restarted = StubCard.Load())
			{
				CardInfoFull c = (CardInfoFull)CardInfo.ReadCard(restarted.GetSlotList(true).Single());
				c.Load();
				// Must already be 1 before Login, so the count comes from the card and not from a
				// session.
				Assert.Equal(1, used(c));
				c.Login(Pin);
				Run(c.PkiObjects[o.Id], "DeletePkiProc", null);
				// The freed slot shows on the same object without a reload.
				Assert.Equal(0, used(c));
			}
		}

		[Fact]
		public void CertificateAndKeysAreRelabelled()
		{
			AsymmetricCipherKeyPair key = NewKey();
			CardPkiObject o = ImportPfx(key, NewCert(key, "Labels"));
			// This ChangeLabelProc takes the object to rename, so the certificate, public key and
			// private key are relabelled one by one.
			Run(o, "ChangeLabelProc", Param(typeof(CardPkiObject), "ChangeLabelParam", "ObjToChange", o.Cert, "NewLabel", "cert label"));
			Run(o, "ChangeLabelProc", Param(typeof(CardPkiObject), "ChangeLabelParam", "ObjToChange", o.PubKey, "NewLabel", "public label"));
			Run(o, "ChangeLabelProc", Param(typeof(CardPkiObject), "ChangeLabelParam", "ObjToChange", o.PrKey, "NewLabel", "private label"));
			o = Reload(true).PkiObjects[o.Id];
			Assert.Equal(new[] { "cert label", "public label", "private label" }, new[] { o.CertLabel, o.PubLabel, o.PrLabel });
		}

		[Fact]
		public void DataObjectIsImportedExportedRelabelledAndDeleted()
		{
			byte[] data = { 1, 2, 3, 4, 5 };
			// ImportDODlg gives an empty label for none.
			CardDataObject d = ImportData("app", "", data, false);
			Assert.True(string.IsNullOrEmpty(d.Info.Label));
			Assert.False(d.Info.IsPrivate);
			Assert.Equal(data, ReadData(d));

			// The data object's ChangeLabelProc takes the new label string directly.
			Run(d, "ChangeLabelProc", "renamed");
			d = Reload(true).DataObjects.Values.Single();
			Assert.Equal("renamed", d.Info.Label);
			Run(d, "DeleteProc", null);
			Assert.Empty(Reload(true).DataObjects);
		}

		[Fact]
		public void DataObjectIsBackedUpAndRestored()
		{
			byte[] data = { 9, 8, 7 };
			// A null label here, unlike the empty one the wizard gives.
			CardDataObject d = ImportData("backup", null, data, true);
			// The values that CardDataObject.BackupData gives the encryptor; a missing label is empty.
			CardDataObjectEncryptor enc = new CardDataObjectEncryptor();
			enc.Contents = ReadData(d);
			enc.AppId = d.Info.AppId;
			enc.Label = d.Info.Label ?? "";
			enc.IsPublic = !d.Info.IsPrivate;
			// MaxSize carries the reserved size, but the restore below goes through ImportData,
			// which passes -1.
			enc.MaxSize = d.Info.ReservedSize;
			string file = Path.Combine(dir, "backup.dao");
			enc.CreateBackupFile(file, "pass");
			Run(d, "DeleteProc", null);

			// The values that CardInfoFull.ImportDAOBackup takes from the restore wizard.
			CardDataObjectEncryptor dec = CardDataObjectEncryptor.DecryptBackupFile(file, "pass");
			// IsPublic is turned back into isPrivate, so a private object stays private through
			// both flips.
			CardDataObject restored = ImportData(dec.AppId, dec.Label, dec.Contents, !dec.IsPublic);
			Assert.True(restored.Info.IsPrivate);
			Assert.Equal(data, ReadData(restored));
		}

		[Fact]
		public void PinIsChangedAndUnblockedAndPukIsChanged()
		{
			Run(card, "ChangePinProc", Param(typeof(CardInfoFull), "ChangePinOrPuk", "PinOrPuk", Pin, "NewValue", "4321"));
			// Changing the PIN ends the login, so logging in with the old PIN fails with
			// PIN_INCORRECT.
			Assert.False(card.IsLoggedIn);
			Assert.Equal(Pkcs11Exception.PIN_INCORRECT, Assert.ThrowsAny<Pkcs11Exception>(() => card.Login(Pin)).ErrorCode);
			card.Login("4321");

			// Unblocking with the PUK sets a new PIN, which then logs in.
			Run(card, "UnlockPinProc", Param(typeof(CardInfoFull), "ChangePinOrPuk", "PinOrPuk", Puk, "NewValue", "5678"));
			card.Login("5678");

			Run(card, "ChangePukProc", Param(typeof(CardInfoFull), "ChangePinOrPuk", "PinOrPuk", Puk, "NewValue", "87654321"));
			// After the PUK change the old PUK is refused and only the new one unblocks.
			Assert.ThrowsAny<Pkcs11Exception>(() => Run(card, "UnlockPinProc", Param(typeof(CardInfoFull), "ChangePinOrPuk", "PinOrPuk", Puk, "NewValue", "1111")));
			Run(card, "UnlockPinProc", Param(typeof(CardInfoFull), "ChangePinOrPuk", "PinOrPuk", "87654321", "NewValue", "1111"));
			card.Login("1111");
		}

		[Fact]
		public void ModuleDialogAsksForTheMandatoryFieldsOfTheChosenDriver()
		{
			using (PkcsModuleEditDlg dlg = new PkcsModuleEditDlg())
			{
				dlg.Show();
				Button ok = (Button)dlg.Controls.Find("bOK", true)[0];
				// Looked up on each call, so it finds whatever fields the currently chosen driver
				// shows.
				Func<TextBox> firstField = () => dlg.Controls.Find("panDriverParams", true)[0].Controls.OfType<TextBox>().First();
				dlg.Controls.Find("txtName", true)[0].Text = "Mine";
				// A name alone is not enough; OK needs the driver's first mandatory field as well.
				Assert.False(ok.Enabled);
				firstField().Text = "/usr/lib/libmine.so";
				Assert.True(ok.Enabled);
				// The gemalto.net driver's mandatory folder is empty, as its library is not installed.
				((ComboBox)dlg.Controls.Find("cmbDriver", true)[0]).SelectedItem = "gemalto.net";
				// Switching driver leaves the field empty and OK disabled again.
				Assert.Equal("", firstField().Text);
				Assert.False(ok.Enabled);
			}
		}

		/// <summary>
		/// Records what the selector would put in its menu: item names in order and the default's
		/// name, or null when defaultIndex is below zero; the other members do nothing.
		/// </summary>
		private class ModulesMenu : IPkcsModuleSelectorUI
		{
			internal string[] Names;
			internal string Default;
			public void FillModulesMenu(PkcsModuleSelector.ModuleCmbItem[] items, int defaultIndex)
			{
				Names = items.Select(i => i.Name).ToArray();
				Default = defaultIndex < 0 ? null : items[defaultIndex].Name;
			}
			public void SelectLoadedModule(string loadedModuleId) { }
			public void DefaultModuleChanged(string moduleId) { }
			public void SetSelectorOwner(PkcsModuleSelector selectorOwner) { }
		}

		[Fact]
		public void ModuleConfigurationIsSavedAndReadBackByTheSelector()
		{
			// What SettingsDlg does on Add (with PkcsModuleEditDlg's values), Set as default and OK.
			Pkcs11ModulesConfig config = Pkcs11ModulesConfig.Load();
			// Add returns the new module's id, which the following calls use.
			string id = config.Add("Other module", "generic");
			config.SetDriverParams(id, new Dictionary<string, string> { { "path", "/nonexistent/libother.so" }, { "path64", "/nonexistent/libother.so" } });
			// The default is kept per application id, the same "manager" that the selector is
			// given below.
			config.SetDefaultModuleId("manager", id);
			config.Save();

			// Then ManagerMain calls UpdateListOfModules, which reads the file again.
			ModulesMenu menu = new ModulesMenu();
			PkcsModuleSelector selector = new PkcsModuleSelector();
			selector.ApplicationId = "manager";
			selector.AddUI(menu);
			List<string> errors = new List<string>();
			// Errors are collected instead of shown, so the test can check that loading the
			// missing library failed.
			selector.DisplayError = delegate(string title, Exception error) { errors.Add(error.Message); };
			selector.UpdateListOfModules();
			// The built-in module comes first and the added one follows it.
			Assert.Equal(new[] { "TelvaTor PKCS#11", "Other module" }, menu.Names);
			Assert.Equal("Other module", menu.Default);
			// The module does not exist, so it is not loaded.
			Assert.Contains(errors, e => e.Contains("/nonexistent/libother.so"));
			// Reading the file again shows that the path was saved even though loading the module
			// failed.
			Assert.Equal("/nonexistent/libother.so", Pkcs11ModulesConfig.Load().GetDriverParams(id)["path"]);
		}
	}
}
