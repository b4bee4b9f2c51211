/*
 * Covers the module list in p11modules.conf, the module selector's load errors, Pkcs11Exception
 * messages, CKA_ID equality and hex ATR parsing. Pkcs11ModulesConfigTests points HOME at a
 * temporary folder with a .telvator subfolder, so Load and Save work on a file of the test's own.
 * Dispose restores HOME and deletes that folder. The other classes need no setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.pkcs11.configuration;
using Xunit;

namespace cz.ralnoria.telvator.tests
{
    public class Pkcs11ModulesConfigTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "p11test-" + Guid.NewGuid().ToString("N"));
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

        public Pkcs11ModulesConfigTests()
        {
            // The subfolder is made here because the tests write the file with File.WriteAllText,
            // which does not create folders.
            Directory.CreateDirectory(Path.Combine(home, ".telvator"));
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Directory.Delete(home, true);
        }

        private string ConfFile { get { return Path.Combine(home, ".telvator", "p11modules.conf"); } }

        [Fact]
        public void EmptyFileGivesBuiltInModule()
        {
            // An empty file still yields the built-in module under id "1", with no default module
            // for any application.
            File.WriteAllText(ConfFile, "");
            Pkcs11ModulesConfig cfg = Pkcs11ModulesConfig.Load();
            Assert.Equal(new[] { "1" }, cfg.ModuleIDs);
            Assert.Equal("TelvaTor PKCS#11", cfg.GetModuleName("1"));
            Assert.Equal("telvator", cfg.GetDriver("1"));
            Assert.Null(cfg.GetDefaultModuleId("manager"));
        }

        [Fact]
        public void ModulesAndDefaultPerApplicationAreWrittenAndReadBack()
        {
            File.WriteAllText(ConfFile, "");
            Pkcs11ModulesConfig cfg = Pkcs11ModulesConfig.Load();
            // Add hands out the next id, "2", after the built-in one.
            string id = cfg.Add("SoftHSM", "generic");
            // The empty path64 value is passed in here but is not read back, as checked below.
            cfg.SetDriverParams(id, new Dictionary<string, string> { { "path", "/usr/lib/a.so" }, { "path64", "" } });
            cfg.SetDefaultModuleId("manager", id);
            cfg.Save();

            // Saved entries take the form modules.<id>.<field> = value.
            Assert.Contains("modules.2.driver = generic", File.ReadAllLines(ConfFile));
            Pkcs11ModulesConfig read = Pkcs11ModulesConfig.Load();
            Assert.Equal(new[] { "1", "2" }, read.ModuleIDs);
            Assert.Equal("SoftHSM", read.GetModuleName("2"));
            // The empty value is dropped when read.
            Assert.Equal(new Dictionary<string, string> { { "path", "/usr/lib/a.so" } }, read.GetDriverParams("2"));
            Assert.Equal("2", read.GetDefaultModuleId("manager"));
            Assert.Null(read.GetDefaultModuleId("other"));

            // Removing a module clears the defaults that named it, and its id is reused.
            read.Remove("2");
            Assert.Null(read.GetDefaultModuleId("manager"));
            // After the removal, the freed id "2" is given out again.
            Assert.Equal("2", read.Add("Other", "generic"));
        }

        [Fact]
        public void ModuleThatCannotBeLoadedGivesCannotLoadError()
        {
            // Two generic modules whose libraries do not exist, one module with an unknown driver,
            // and module 1 as the manager's default.
            File.WriteAllLines(ConfFile, new[] {
                "modules.1 = Missing",
                "modules.1.driver = generic",
                "modules.1.param.path = /nonexistent/libmissing1.so",
                "modules.1.param.path64 = /nonexistent/libmissing1.so",
                "modules.2 = Missing too",
                "modules.2.driver = generic",
                "modules.2.param.path = /nonexistent/libmissing2.so",
                "modules.2.param.path64 = /nonexistent/libmissing2.so",
                "modules.3 = Unknown driver",
                "modules.3.driver = nosuchdriver",
                "defaultmodules.manager = 1",
            });
            List<string> titles = new List<string>();
            List<Exception> errors = new List<Exception>();
            PkcsModuleSelector selector = new PkcsModuleSelector();
            selector.ApplicationId = "manager";
            // Errors are collected here in the order they happen, instead of being shown.
            selector.DisplayError = delegate(string title, Exception error) { titles.Add(title); errors.Add(error); };

            // Loads the default, module 1, which gives the first error.
            selector.InitAndLoadDefault();
            // A second failed dlopen must not abort the process.
            selector.LoadModule("2");
            // A driver name with no driver behind it fails with its own message.
            selector.LoadModule("3");

            // After three failures, no module counts as loaded.
            Assert.Null(selector.LoadedModuleId);
            Assert.Equal(new[] { "Cannot load PKCS #11 module", "Cannot load PKCS #11 module", "Cannot load PKCS #11 module" }, titles);
            // For modules whose library fails to open, the library path is part of the message.
            Assert.Contains("/nonexistent/libmissing1.so", errors[0].Message);
            Assert.Contains("/nonexistent/libmissing2.so", errors[1].Message);
            Assert.Equal("Unknown PKCS #11 module driver.", errors[2].Message);
        }
    }

    public class Pkcs11ExceptionTests
    {
        [Fact]
        public void MessageFollowsReturnCode()
        {
            // The message is chosen from the return code.
            Assert.Equal("Smart card is not inserted.", Pkcs11Exception.Create(Pkcs11Exception.TOKEN_NOT_PRESENT, null).Message);
            // PIN codes name the PIN for the user and the PUK for the security officer.
            Assert.Equal("Incorrect PIN.", Pkcs11Exception.Create(Pkcs11Exception.PIN_INCORRECT, null).Message);
            // The overload with a user type picks the PUK text for CKU_SO.
            Assert.Equal("Incorrect PUK.", Pkcs11Exception.Create(Pkcs11Exception.PIN_INCORRECT, P11.CKU_SO, null).Message);
            // A known code without its own text, then an unknown code.
            Assert.Equal("PKCS#11 error: CKR_DATA_INVALID.", Pkcs11Exception.Create(Pkcs11Exception.DATA_INVALID, null).Message);
            // For an unknown code, the message shows the code in hex and ErrorCode keeps it as an
            // unsigned value.
            Pkcs11Exception unknown = Pkcs11Exception.Create(0x1234, null);
            Assert.Equal("Unknown PKCS#11 error 0x1234.", unknown.Message);
            Assert.Equal(0x1234u, unknown.ErrorCode);
        }
    }

    public class CkaIdTests
    {
        [Fact]
        public void IdsAreEqualByValue()
        {
            CKA_ID a = new CKA_ID(new byte[] { 0x01, 0xAB });
            CKA_ID b = new CKA_ID(new byte[] { 0x01, 0xAB });
            CKA_ID other = new CKA_ID(new byte[] { 0x01, 0xAC });
            CKA_ID none = null;

            // == and != compare the bytes and accept null on either side.
            Assert.True(a == b);
            Assert.False(a != b);
            Assert.True(a != other);
            Assert.True(a != none);
            Assert.True(none == null);
            // ToString writes the bytes as lower-case hex.
            Assert.Equal("01ab", a.ToString());
            Dictionary<CKA_ID, string> byId = new Dictionary<CKA_ID, string> { { a, "key" } };
            // The lookup finds a by b, so equal ids also hash alike.
            Assert.Equal("key", byId[b]);
            Assert.False(byId.ContainsKey(other));
        }
    }

    public class SCardInfoFactoryTests
    {
        private static byte[] ParseHexAtr(string atr)
        {
            // ParseHexAtr is private and static, so it is reached by reflection and invoked with a
            // null target.
            MethodInfo parse = typeof(SCardInfoFactory).GetMethod("ParseHexAtr", BindingFlags.NonPublic | BindingFlags.Static);
            return (byte[])parse.Invoke(null, new object[] { atr });
        }

        [Fact]
        public void HexAtrIsParsed()
        {
            // Upper- and lower-case digits are both accepted.
            Assert.Equal(new byte[] { 0x3B, 0x8F, 0x80 }, ParseHexAtr("3B8f80"));
            // An odd last digit is padded with '0'.
            Assert.Equal(new byte[] { 0x3B, 0x80 }, ParseHexAtr("3B8"));
            // A non-hex digit makes the public factory throw FormatException.
            Assert.Throws<FormatException>(() => SCardInfoFactory.CreateWinSCardInfo("3BZZ"));
        }
    }
}
