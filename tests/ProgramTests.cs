/*
 * Tests run the RegistryUpdater program in this process and check its exit code and the
 * multi-string "List" value it edits under HKLM. Each test builds a key with a starting value,
 * runs the program with an action flag, a string, a key path and a value name, then reads the list
 * back. Exit codes: 0 success, 1 wrong argument count, 2 unknown action, 3 uninstalling an absent
 * string, 4 missing key, missing value or a value that is not a string array.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace RegistryUpdater.Tests
{
    public class ProgramTests
    {
        // Mono reads MONO_REGISTRY_PATH once, at the first registry call of the process.
        static ProgramTests()
        {
            // A fresh random folder means each test run starts with no keys left from earlier
            // runs.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
        }

        private static string MakeKey(string name, object value)
        {
            var keyPath = @"SOFTWARE\RegistryUpdaterTests\" + name;
            // A string array is stored as a multi-string value; a plain string gives the non-list
            // case used for exit code 4.
            Registry.LocalMachine.CreateSubKey(keyPath).SetValue("List", value);
            return keyPath;
        }

        /// <summary>
        /// Running in this AppDomain shares the registry path set above, and the entry point's
        /// return value becomes the result.
        /// </summary>
        private static int Run(params string[] args) =>
            AppDomain.CurrentDomain.ExecuteAssemblyByName("RegistryUpdater", args);

        private static string[] Read(string keyPath) =>
            (string[])Registry.LocalMachine.OpenSubKey(keyPath).GetValue("List");

        [Fact]
        public void InstallAppendsOnlyAStringThatIsNotThere()
        {
            var key = MakeKey("Install", new[] { "a", "B" });
            Assert.Equal(0, Run("-i", "b", key, "List"));
            Assert.Equal(0, Run("-i", "a", key, "List"));
            // "b" is appended although "B" exists, so the comparison is case-sensitive; re-adding
            // "a" changes nothing.
            Assert.Equal(new[] { "a", "B", "b" }, Read(key));
        }

        [Fact]
        public void UninstallRemovesTheStringAndReturns3WhenItIsNotThere()
        {
            var key = MakeKey("Uninstall", new[] { "a", "b" });
            Assert.Equal(0, Run("-u", "a", key, "List"));
            Assert.Equal(new[] { "b" }, Read(key));
            Assert.Equal(3, Run("-u", "a", key, "List"));
            Assert.Equal(new[] { "b" }, Read(key));
        }

        [Fact]
        public void WrongArgumentCountReturns1()
        {
            // Three arguments instead of four.
            Assert.Equal(1, Run("-i", "a", @"SOFTWARE\RegistryUpdaterTests"));
        }

        [Fact]
        public void UnknownActionReturns2AndLeavesTheList()
        {
            var key = MakeKey("Action", new[] { "a" });
            Assert.Equal(2, Run("-x", "b", key, "List"));
            Assert.Equal(new[] { "a" }, Read(key));
        }

        [Fact]
        public void MissingKeyOrValueOrNonMultiStringValueReturns4()
        {
            var key = MakeKey("Error", "not a list");
            Assert.Equal(4, Run("-i", "a", key + @"\Missing", "List"));
            Assert.Equal(4, Run("-i", "a", key, "Missing"));
            Assert.Equal(4, Run("-i", "a", key, "List"));
        }
    }
}
