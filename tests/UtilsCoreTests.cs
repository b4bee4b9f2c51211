/*
 * Tests reading and writing ConfigFile per user and for all users, and CmdParameters' option
 * parsing. ConfigFileTests points HOME at a temporary folder and uses a file name unique to each
 * test, so the user file under HOME/.telvator and the all-users copy both belong to that test.
 * Dispose deletes the all-users copy, restores HOME and removes the folder.
 */
using System;
using System.IO;
using cz.ralnoria.telvator.utils.cmdline;
using cz.ralnoria.telvator.utils.configuration;
using Xunit;

// Tests point HOME at their own folders, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cz.ralnoria.telvator.tests
{
    public class ConfigFileTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "cfgtest-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The all-users location lies outside HOME, so only a unique name keeps tests apart there.
        /// </summary>
        private readonly string fileName = "test-" + Guid.NewGuid().ToString("N") + ".conf";
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

        public ConfigFileTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            // Removes the copy written through AllUsersOnly.
            File.Delete(Path.Combine("/opt/TelvaTor", fileName));
            Directory.Delete(home, true);
        }

        [Fact]
        public void WrittenFileIsReadBack()
        {
            ConfigFile cf = ConfigFile.Read(fileName, ConfigFileLocation.CurrentUserOnly);
            // A file that does not exist yet reads as empty.
            Assert.True(cf.Empty);
            // Keys built with PathSeparator read back with dots in their place.
            cf["modules" + ConfigFile.PathSeparator + "first" + ConfigFile.PathSeparator + "path"] = "/usr/lib/a.so";
            // A value that itself holds " = " must survive the round trip unchanged.
            cf["modules.second.path"] = "b = c";
            cf.Save();

            Assert.True(File.Exists(Path.Combine(home, ".telvator", fileName)));
            ConfigFile read = ConfigFile.Read(fileName, ConfigFileLocation.CurrentUserOnly);
            Assert.Equal("/usr/lib/a.so", read["modules.first.path"]);
            Assert.Equal("b = c", read["modules.second.path"]);
            // The child names under "modules" come back in order.
            Assert.Equal(new[] { "first", "second" }, read.GetSubNodes("modules"));
        }

        [Fact]
        public void UserFileComesBeforeAllUsersFile()
        {
            ConfigFile all = ConfigFile.Read(fileName, ConfigFileLocation.AllUsersOnly);
            all["key"] = "all users";
            all.Save();
            // With no user file, CurrentUserOrAllUsers reads the all-users value.
            Assert.Equal("all users", ConfigFile.Read(fileName, ConfigFileLocation.CurrentUserOrAllUsers)["key"]);

            // Saving the same data does not copy it into the user's folder.
            ConfigFile same = ConfigFile.Read(fileName, ConfigFileLocation.Global_User_First);
            same.Save();
            Assert.False(File.Exists(Path.Combine(home, ".telvator", fileName)));

            ConfigFile user = ConfigFile.Read(fileName, ConfigFileLocation.CurrentUserOrAllUsers);
            user["key"] = "user";
            // A changed value goes to the user's file, which is then read first, while the
            // all-users file keeps its own value.
            user.Save();
            Assert.Equal("user", ConfigFile.Read(fileName, ConfigFileLocation.CurrentUserOrAllUsers)["key"]);
            Assert.Equal("all users", ConfigFile.Read(fileName, ConfigFileLocation.AllUsersOnly)["key"]);

            // With no user's folder known, data that differs from the all-users file is not saved.
            Environment.SetEnvironmentVariable("HOME", null);
            user["key"] = "no home";
            user.Save();
            Assert.Equal("all users", ConfigFile.Read(fileName, ConfigFileLocation.CurrentUserOrAllUsers)["key"]);
        }
    }

    public class CmdParametersTests
    {
        private static CmdParameters Parameters()
        {
            CmdParameters p = new CmdParameters();
            // -o or --output takes an argument; --verbose is long only and takes none.
            p.AddParameter('o', "output", true);
            p.AddLongParameter("verbose", false);
            return p;
        }

        [Fact]
        public void OptionsArgumentsAndFilesAreParsed()
        {
            CmdParameters p = Parameters();
            // Arguments that are not options are file names, kept in order even when they come
            // after options.
            p.Parse(new[] { "a.do", "--output", "out.dao", "--verbose", "b.do" });
            Assert.True(p.All[0].IsPresent);
            Assert.Equal(new[] { "out.dao" }, p.All[0].Arguments);
            Assert.True(p.All[1].IsPresent);
            Assert.Equal(new[] { "a.do", "b.do" }, p.FileNameArguments);

            // Parsing again starts fresh, so verbose from the earlier call is no longer present.
            p.Parse(new[] { "-o", "x" });
            Assert.False(p.All[1].IsPresent);
            Assert.Equal(new[] { "x" }, p.All[0].Arguments);
        }

        [Fact]
        public void ParsingErrorsNameTheirParameter()
        {
            CmdParameters p = Parameters();
            // A short option reports its letter as the name; a long one is named in the message.
            Assert.Equal("x", Assert.Throws<CmdParameterUnknownException>(() => p.Parse(new[] { "-x" })).ParameterName);
            Assert.Contains("quiet", Assert.Throws<CmdParameterUnknownException>(() => p.Parse(new[] { "--quiet" })).Message);
            Assert.Same(p.All[0], Assert.Throws<CmdParameterMissingArgumentException>(() => p.Parse(new[] { "-o" })).Parameter);
            // An option standing where the argument should be does not count as that argument.
            Assert.Same(p.All[0], Assert.Throws<CmdParameterMissingArgumentException>(() => p.Parse(new[] { "-o", "--verbose" })).Parameter);
            Assert.Same(p.All[1], Assert.Throws<CmdParameterCannotBeRepeatedException>(() => p.Parse(new[] { "--verbose", "--verbose" })).Parameter);
            // A lone dash, a bare double dash and two letters after one dash are all format errors
            // that name the argument.
            foreach (string bad in new[] { "-", "--", "-ov" })
                Assert.Equal(bad, Assert.Throws<CmdParameterFormatException>(() => p.Parse(new[] { bad })).Argument);
        }
    }
}
