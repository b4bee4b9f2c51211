/*
 * Makes SoftHSM tokens for tests by running stubs/make-card.sh into a temporary token store, and
 * points SOFTHSM2_CONF at that store's configuration so the module the telvator driver loads sees
 * them. Make and Remove add and delete tokens while a module is loaded, which is how card
 * insertion and removal are produced. StubCardModule pairs one card with one loaded module as a
 * class fixture. Both test classes share the "stub card" collection, so they never run at the same
 * time. The tests check slot listing, the vendor information calls, data-object memory, login, the
 * life of objects and SlotEventMonitor's events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.pkcs11.configuration;
using Xunit;

namespace cz.ralnoria.telvator.tests
{
    /// <summary>
    /// A card made by stubs/make-card.sh in a token store of its own. The 'telvator' driver finds the
    /// stand-in module through LD_LIBRARY_PATH (see README).
    /// </summary>
    public sealed class StubCard : IDisposable
    {
        /// <summary>
        /// The card made in the constructor; tests compare against these values, for example the
        /// PUK length of 8.
        /// </summary>
        public const string Label = "Stub Card", Pin = "1234", Puk = "12345678";
        /// <summary>
        /// A store of its own per instance, removed in Dispose.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "stubcard-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The SoftHSM configuration inside the store; child processes get it through Run, and this
        /// process through the constructor.
        /// </summary>
        private string Conf { get { return Path.Combine(store, "softhsm2.conf"); } }

        private readonly string script;

        public StubCard()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder to the first folder holding
            // stubs/make-card.sh; TrimEnd drops a trailing separator so GetDirectoryName goes up a
            // level instead of only removing that separator.
            while (!File.Exists(Path.Combine(dir, "stubs", "make-card.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            script = Path.Combine(dir, "stubs", "make-card.sh");
            // The card exists before this process is pointed at the store, so a module loaded
            // afterwards finds it.
            Make(Label, Pin, Puk);
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", Conf);
        }

        private void Run(string file, string args)
        {
            // No shell is used, so the file itself is started with args.
            ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["SOFTHSM2_CONF"] = Conf;
            using (Process p = Process.Start(psi))
            {
                // Standard output is read to the end before waiting, so a child that writes a lot
                // cannot block on a full pipe; a non-zero exit code fails the test.
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>
        /// The script, the store and the label are quoted because they may hold spaces, as "Stub
        /// Card" does; PIN and PUK are passed bare.
        /// </summary>
        public void Make(string label, string pin, string puk) { Run("sh", "\"" + script + "\" \"" + store + "\" \"" + label + "\" " + pin + " " + puk); }
        public void Remove(string label) { Run("softhsm2-util", "--delete-token --token \"" + label + "\""); }
        /// <summary>
        /// Loads the telvator driver with no parameters.
        /// </summary>
        public static Pkcs11Module Load() { return Pkcs11Drivers.Load(Pkcs11Drivers.TelvaTorDriverName, new Dictionary<string, string>()); }
        public void Dispose() { Directory.Delete(store, true); }
    }

    public sealed class StubCardModule : IDisposable
    {
        /// <summary>
        /// Field initialisers run in order, so the card is made before the module is loaded.
        /// </summary>
        public readonly StubCard Card = new StubCard();
        public readonly Pkcs11Module Module = StubCard.Load();
        /// <summary>
        /// Asked again on each use; Single needs exactly one slot from the list asked for with
        /// true.
        /// </summary>
        public Slot Slot { get { return Module.GetSlotList(true).Single(); } }
        /// <summary>
        /// The module is unloaded before its token store is deleted.
        /// </summary>
        public void Dispose() { Module.Dispose(); Card.Dispose(); }
    }

    [CollectionDefinition("stub card")]
    public class StubCardCollection { }

    [Collection("stub card")]
    public class StubCardTests : IClassFixture<StubCardModule>
    {
        private readonly StubCardModule card;
        /// <summary>
        /// xUnit passes in the fixture shared by every test in this class.
        /// </summary>
        public StubCardTests(StubCardModule card) { this.card = card; }

        [Fact]
        public void CardIsListedAndReadThroughOKSlot()
        {
            // The reader with the card and SoftHSM's free slot as an empty reader.
            Slot[] slots = card.Module.GetSlotList();
            Assert.Equal(2, slots.Length);
            Slot slot = slots.Single(s => s.IsCardPresent);
            TokenInfo info = slot.GetTokenInfo();
            Assert.Equal(StubCard.Label, info.Label);
            Assert.Equal("SoftHSM v2", info.Model);

            // The card id and the ATR both use the serial in upper case.
            string serial = info.SerialNumber.ToUpperInvariant();
            Assert.Equal(serial, ((ISlotGetCardId)slot).CardId);
            Assert.StartsWith("3B8A80015456" + serial, ((ISlotGetATR)slot).ATR);
            Assert.StartsWith("3.", ((ISlotGetApplet)slot).AppletVersion.ToString());
            Assert.Equal(StubCard.Label, ((ISlotGetIssuerAndHolder)slot).IssuerAndHolder.Holder);
            // The vendor call answers maximum before minimum.
            PINPUKInfo pinPuk = ((ISlotGetPINPUKInfo)slot).PINPUKInfo;
            Assert.Equal((int)info.MaxPinLen, pinPuk.Pin.Max);
            Assert.Equal((int)info.MinPinLen, pinPuk.Pin.Min);
            Assert.Equal(StubCard.Puk.Length, pinPuk.Puk.Real);
            // A freshly made card has its first key slot free.
            Assert.False(((ISlotGetKeySlots)slot).KeySlots[0].Occupied);

            using (Session s = slot.OpenSerialSession(true))
            {
                // The object is deleted before the checks, so a failing check does not leave it on
                // the card for later tests.
                DataObjectMemoryInfo before = ((ISlotGetDataObjectInfo)slot).DataObjectMemory;
                DataObject d = DataObject.Create(s, "stub-test", new byte[1000], "memory", false);
                DataObjectMemoryInfo after = ((ISlotGetDataObjectInfo)slot).DataObjectMemory;
                d.Delete();
                // Storing 1000 bytes raises Used by exactly 1000, and the card's total splits into
                // free, used and header bytes.
                Assert.Equal(before.Used + 1000, after.Used);
                Assert.Equal(after.Total, after.Free + after.Used + after.Header);
            }
        }

        [Fact]
        public void LoginWithWrongPinGivesPinIncorrect()
        {
            using (Session s = card.Slot.OpenSerialSession(true))
            {
                // ThrowsAny also accepts subclasses of Pkcs11Exception.
                Assert.Equal(Pkcs11Exception.PIN_INCORRECT, Assert.ThrowsAny<Pkcs11Exception>(() => s.LoginUser("0000")).ErrorCode);
                s.LoginUser(StubCard.Pin);
                // Logging in twice and logging out twice are not errors.
                s.LoginUser(StubCard.Pin);
                s.Logout();
                s.Logout();
            }
        }

        [Fact]
        public void ObjectsAreCreatedFoundRelabelledAndDestroyed()
        {
            using (Session s = card.Slot.OpenSerialSession(true))
            {
                s.LoginUser(StubCard.Pin);
                // true makes the object private, which needs the login above.
                DataObject created = DataObject.Create(s, "stub-test", new byte[] { 1, 2, 3 }, "data", true);
                ObjectFinder finder = s.CreateFinder();
                finder.Class = ObjectClass.DATA;
                finder.AppId = "stub-test";
                // Single checks that the class and application filter match exactly one object.
                DataObject found = (DataObject)finder.Find().Single();
                Assert.Equal(new byte[] { 1, 2, 3 }, found.Content);
                Assert.True(found.Info.IsPrivate);
                // The card has no reserved-size attribute.
                Assert.Equal(-1, found.ReservedSize);

                found.Label = "renamed";
                // The label set through found is what created reports, so both refer to the same
                // card object.
                Assert.Equal("renamed", created.Label);
                found.Delete();
                // Reusing the finder runs the search again, which now finds nothing.
                Assert.Empty(finder.Find());
                s.Logout();
            }
        }
    }

    [Collection("stub card")]
    public class StubCardEventTests
    {
        [Fact]
        public void CardsMadeAndDeletedWhileRunningAreReportedUntilUnload()
        {
            // A card of its own, so making and deleting tokens here leaves the fixture's card
            // alone.
            using (StubCard card = new StubCard())
            {
                Pkcs11Module module = StubCard.Load();
                BlockingCollection<Slot> inserted = new BlockingCollection<Slot>(), removed = new BlockingCollection<Slot>();
                // Starts as a non-null error, so the final check passes only if ThreadTerminated
                // ran and passed null.
                Exception error = new Exception("not terminated");
                ManualResetEvent terminated = new ManualResetEvent(false);
                SlotEventMonitor monitor = new SlotEventMonitor(module);
                // Events may arrive on another thread; the blocking collections hand them to the
                // test thread with a timeout.
                monitor.CardInserted += inserted.Add;
                monitor.CardRemoved += removed.Add;
                monitor.ThreadTerminated += delegate(SlotEventMonitor m, Exception e) { error = e; terminated.Set(); };
                // Slots that already hold a card when the monitor starts are reported as inserted.
                monitor.SlotsToCheckOnStart = module.GetSlotList();
                monitor.Start();

                Slot slot;
                Assert.True(inserted.TryTake(out slot, 10000));
                Assert.Equal(StubCard.Label, slot.GetTokenInfo().Label);

                // A new card goes into the empty reader; the card already there is reported again.
                card.Make("Second", "1111", "22222222");
                Slot second = null;
                // Reports for other slots are skipped until the one with the new label comes, each
                // wait lasting up to 10 seconds.
                while (second == null && inserted.TryTake(out slot, 10000))
                    if (slot.GetTokenInfo().Label == "Second") second = slot;
                Assert.NotNull(second);

                card.Remove("Second");
                Assert.True(removed.TryTake(out slot, 10000));
                // The removal names the same slot the insertion did.
                Assert.Equal(second, slot);
                Assert.False(slot.IsCardPresent);

                // Unloading wakes the monitor, which ends without an error.
                module.Dispose();
                Assert.True(terminated.WaitOne(10000));
                Assert.Null(error);
            }
        }
    }
}
