/*
 * Checks how the manager reads a SoftHSM token made by StubCard, and how its reader menu follows
 * card events. Each test gets its own HOME folder and its own card store. Dispose unloads any
 * module LoadCardSlot loaded, deletes the store, then restores HOME and removes the folder. The
 * card tests write keys, a certificate and a data object through a PKCS#11 session and log out,
 * then compare what CardInfo.ReadCard and CardInfoFull.Load report before and after a login. The
 * view tests ask FreeSpaceView and PinPukView whether they have anything to show, and drive
 * ManagerMain and ReaderMenu while tokens are deleted and made again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager;
using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.pkcs11;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;
using DataObject = cz.ralnoria.telvator.pkcs11.DataObject;

namespace cz.ralnoria.telvator.tests
{
    /// <summary>
    /// The manager's start and its reader pages, against a card made by stubs/make-card.sh behind
    /// the stand-in module.
    /// </summary>
    public class ManagerViewsTests : IDisposable
    {
        /// <summary>
        /// Saved so Dispose can put HOME back; if HOME was unset this is null, and setting null
        /// removes the variable again.
        /// </summary>
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
        /// <summary>
        /// A fresh folder per test instance, so anything the manager writes under HOME does not
        /// reach other tests.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "mgrviews-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a newly made card;
        /// the StubCard constructor also points SOFTHSM2_CONF at this card's store.
        /// </summary>
        private readonly StubCard card = new StubCard();
        /// <summary>
        /// Set only by LoadCardSlot; tests that let ManagerMain load its own module leave it null,
        /// hence the check in Dispose.
        /// </summary>
        private Pkcs11Module module;

        public ManagerViewsTests()
        {
            // The folder must exist before HOME points at it.
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public void Dispose()
        {
            // The module is unloaded before the card store it reads is deleted, and HOME is
            // restored before the folder is removed.
            if (module != null)
                module.Dispose();
            card.Dispose();
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Directory.Delete(home, true);
        }

        /// <summary>
        /// Keeps the loaded module in the field so Dispose unloads it; Single throws unless the
        /// list asked for with true holds exactly one slot, the reader with the card.
        /// </summary>
        private Slot LoadCardSlot()
        {
            module = StubCard.Load();
            return module.GetSlotList(true).Single();
        }

        /// <summary>
        /// Turns a BouncyCastle RSA CRT private key into the card's key fields; ToByteArrayUnsigned
        /// gives each number big-endian without a leading sign byte.
        /// </summary>
        private static PrivateKeyMaterial Private(AsymmetricCipherKeyPair key)
        {
            RsaPrivateCrtKeyParameters k = (RsaPrivateCrtKeyParameters)key.Private;
            return new PrivateKeyMaterial { Modulus = k.Modulus.ToByteArrayUnsigned(), PrivateExponent = k.Exponent.ToByteArrayUnsigned(),
                P = k.P.ToByteArrayUnsigned(), Q = k.Q.ToByteArrayUnsigned(), DP = k.DP.ToByteArrayUnsigned(), DQ = k.DQ.ToByteArrayUnsigned(),
                QInv = k.QInv.ToByteArrayUnsigned(), PublicExponent = k.PublicExponent.ToByteArrayUnsigned(), Sign = true };
        }

        /// <summary>
        /// The same conversion for the public half, marked for verifying.
        /// </summary>
        private static PublicKeyMaterial Public(AsymmetricCipherKeyPair key)
        {
            RsaKeyParameters k = (RsaKeyParameters)key.Public;
            return new PublicKeyMaterial { Modulus = k.Modulus.ToByteArrayUnsigned(), PublicExponent = k.Exponent.ToByteArrayUnsigned(), Verify = true };
        }

        /// <summary>
        /// Self-signed DER certificate: issuer and subject are both "CN=" + cn, serial 1, valid
        /// from a day ago to a year ahead, signed with SHA-256 RSA by the key's own private half.
        /// </summary>
        private static byte[] SelfSigned(AsymmetricCipherKeyPair key, string cn)
        {
            X509V3CertificateGenerator g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.One);
            g.SetIssuerDN(new X509Name("CN=" + cn));
            g.SetSubjectDN(new X509Name("CN=" + cn));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddYears(1));
            g.SetPublicKey(key.Public);
            return g.Generate(new Asn1SignatureFactory("SHA256WITHRSA", key.Private)).GetEncoded();
        }

        [Fact]
        public void CardIsReadWithKeysJoinedToTheirCertificateById()
        {
            Slot slot = LoadCardSlot();
            RsaKeyPairGenerator gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            // key gets a private key, a public key and a certificate under id 1; lone gets only
            // the two keys under id 2, so its entry has no certificate.
            AsymmetricCipherKeyPair key = gen.GenerateKeyPair(), lone = gen.GenerateKeyPair();
            using (Session s = slot.OpenSerialSession(true))
            {
                // Login comes first because the private keys are created as private objects.
                s.LoginUser(StubCard.Pin);
                PrivateKeyObject.Create(s, new byte[] { 1 }, Private(key), "key");
                PublicKeyObject.Create(s, new byte[] { 1 }, Public(key), "key");
                CertificateObject.Create(s, new byte[] { 1 }, SelfSigned(key, "Views"), "cert");
                PublicKeyObject.Create(s, new byte[] { 2 }, Public(lone), "lone");
                PrivateKeyObject.Create(s, new byte[] { 2 }, Private(lone), "lone");
                // The last argument, false, makes the data object public, which is checked at the
                // end.
                DataObject.Create(s, "views-app", new byte[] { 1, 2, 3 }, "note", false);
                // Logging out here makes the read below start without a login, so the private keys
                // are not visible yet.
                s.Logout();
            }

            // ReadCard returns the full type only for a token it recognises, so the cast would
            // fail for any other token; Load then fills in the details.
            CardInfoFull info = (CardInfoFull)CardInfo.ReadCard(slot);
            info.Load();
            Assert.Null(info.ErrorWhenReadingCard);
            Assert.Equal(StubCard.Label, info.GeneralInfo.Label);
            Assert.Equal(slot.GetTokenInfo().SerialNumber, info.GeneralInfo.Serial);
            Assert.Equal(((ISlotGetCardId)slot).CardId, info.GeneralInfo.CardId);
            Assert.Equal(((ISlotGetATR)slot).ATR, info.GeneralInfo.ATR);
            Assert.StartsWith("3.", info.GeneralInfo.AppVersion);
            // The slot's holder is the token label here, so both checks expect the same text.
            Assert.Equal(StubCard.Label, info.GeneralInfo.Holder);

            // One entry per CKA_ID; the private keys are private objects and join after login.
            Assert.Equal(2, info.PkiObjects.Count);
            // A new CKA_ID with the same bytes finds the entry because ids compare by value.
            CardPkiObject pair = info.PkiObjects[new CKA_ID(new byte[] { 1 })];
            Assert.Equal("CN=Views", pair.X509Cert.Subject);
            Assert.Equal("key", pair.PubLabel);
            Assert.Null(pair.PrKey);
            Assert.Null(info.PkiObjects[new CKA_ID(new byte[] { 2 })].Cert);
            // Logging in adds the private keys to the existing entries by id, so the count stays 2
            // instead of growing.
            info.Login(StubCard.Pin);
            Assert.Equal(2, info.PkiObjects.Count);
            Assert.True(info.PkiObjects.Values.All(o => o.PrKey != null));

            // Single also checks that exactly one data object was read.
            CardDataObject data = info.DataObjects.Values.Single();
            Assert.Equal("views-app", data.Info.AppId);
            Assert.False(data.Info.IsPrivate);
        }

        [Fact]
        public void MemoryAndPinPukPagesOnlyForSlotsThatReportThem()
        {
            Slot slot = LoadCardSlot();
            CardInfoFull info = (CardInfoFull)CardInfo.ReadCard(slot);
            info.Load();
            Assert.True(FreeSpaceView.CanShowAnythingFor(info));
            Assert.True(PinPukView.CanShowAnythingFor(info));
            // The PUK length comes from the vendor call, here 8 for "12345678".
            Assert.Equal(StubCard.Puk.Length, info.PinPukInfo.Value.Puk.Real);
            Assert.Equal(((ISlotGetDataObjectInfo)slot).DataObjectMemory.Free, info.Memory.DataObjects.Value.Free);

            // The same token through a slot without the vendor's calls, as a token that reports no
            // memory figures: it is not a card the manager recognises.
            Slot bare = new GenericPkcs11Slot(module, (uint)slot.Id, new P11.CK_SLOT_INFO { slotDescription = new byte[64] });
            using (Session s = bare.OpenSerialSession(true))
            {
                // Built directly, because ReadCard refuses this slot, as checked below.
                CardInfoFull plain = new CardInfoFull(new CardGeneralInfo(), bare.GetTokenInfo(), bare, s);
                Assert.True(FreeSpaceView.CanShowAnythingFor(plain));
                // With all four public and private memory figures set to -1, the view has nothing
                // left to show.
                plain.Memory.TotalPublicMemory = plain.Memory.FreePublicMemory = plain.Memory.TotalPrivateMemory = plain.Memory.FreePrivateMemory = -1;
                Assert.False(FreeSpaceView.CanShowAnythingFor(plain));
                // A generic slot gives no PIN and PUK figures.
                Assert.False(PinPukView.CanShowAnythingFor(plain));
            }
            // The failure comes back inside a plain CardInfo instead of being thrown.
            CardInfo failed = CardInfo.ReadCard(bare);
            Assert.IsNotType<CardInfoFull>(failed);
            Assert.Equal(Pkcs11Exception.TOKEN_NOT_RECOGNIZED, ((Pkcs11Exception)failed.ErrorWhenReadingCard).ErrorCode);
        }

        /// <summary>
        /// Depth-first search that also tests c itself. Select is lazy, so FirstOrDefault stops at
        /// the first match, and null comes back when no control of type T exists.
        /// </summary>
        private static T Find<T>(Control c) where T : Control
        {
            if (c is T)
                return (T)c;
            return c.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(f => f != null);
        }

        /// <summary>
        /// Polls up to 300 times at 50 ms, about 15 seconds, pumping the message queue so the
        /// form's queued UI work runs on this thread; the last check fails the test on timeout.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(done());
        }

        [Fact]
        public void ReaderMenuKeepsOneRowPerSlotAcrossCardEvents()
        {
            using (ManagerMain main = new ManagerMain())
            {
                main.Show();
                ReaderMenu menu = null;
                // Rows are the GENERAL node of each reader; pages are the visible other nodes,
                // which belong to a reader with a card. Both read menu, which is set inside the
                // first wait.
                Func<ReaderMenuNode[]> rows = () => menu.Controls.OfType<ReaderMenuNode>().Where(n => n.MenuItemType == ReaderMenuItem.GENERAL).ToArray();
                Func<int> pages = () => menu.Controls.OfType<ReaderMenuNode>().Count(n => n.MenuItemType != ReaderMenuItem.GENERAL && n.Visible);
                // The default module is the stand-in: its reader with the card and a free one.
                WaitFor(() => (menu = Find<ReaderMenu>(main)) != null && pages() == 4);
                Assert.Equal(2, rows().Length);
                Assert.NotNull(Find<GeneralInfoView>(main));

                // Deleting the token makes the pages disappear and brings back the manager's own
                // page.
                card.Remove(StubCard.Label);
                WaitFor(() => pages() == 0);
                Assert.NotNull(Find<ManagerInfoView>(main));
                // A card made again must reuse its reader's row, so the row count stays 2.
                card.Make("Another", StubCard.Pin, StubCard.Puk);
                WaitFor(() => pages() == 4);
                Assert.Equal(2, rows().Length);
                // The second column of the first row in the general view holds the new label.
                Assert.Equal("Another", Find<GeneralInfoView>(main).Controls.OfType<cz.ralnoria.telvator.utils.gui.InfoTable>().Single().Items[0][1]);
                main.Close();
            }
        }

        [Fact]
        public void SlotListUpdateAddsNewReadersAndDropsGoneOnes()
        {
            // Only the module is needed here; all slots, with or without a card, are listed below.
            LoadCardSlot();
            Slot[] slots = module.GetSlotList(false);
            using (ReaderMenu menu = new ReaderMenu())
            {
                Func<string[]> rows = () => menu.Controls.OfType<ReaderMenuNode>().Where(n => n.MenuItemType == ReaderMenuItem.GENERAL).Select(n => n.Text).ToArray();
                // One reader first; the update adds the second after it, in slot order, and a
                // later update without the first drops that reader's row.
                menu.LoadReaders(new[] { slots[0] });
                menu.UpdateSlotList(slots);
                Assert.Equal(slots.Select(s => s.Name), rows());
                menu.UpdateSlotList(new[] { slots[1] });
                Assert.Equal(new[] { slots[1].Name }, rows());
            }
        }
    }
}
