/*
 * Tests a launcher that reads the Home value from NewKey or, failing that, OldKey under HKLM,
 * splits it into a program path and arguments, and starts it from the assembly's entry point.
 * xunit builds a new instance for each test, so the constructor wipes the keys first and each test
 * sets only the values it needs.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace RecoveryMgr.Tests
{
    // Writes HKLM under MONO_REGISTRY_PATH; one class, so xunit runs these one at a time.
    public class LauncherTests
    {
        const string NewKey = @"SOFTWARE\Wow6432Node\IXVEVO\HPRecoveryManager";
        const string OldKey = @"SOFTWARE\Wow6432Node\MellaDor\HPRecoveryManager";

        public LauncherTests()
        {
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")));
            // Runs before every test; false means a missing subtree is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node", false);
        }

        static void SetHome(string key, string value)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(key))
            {
                registryKey.SetValue("Home", value);
            }
        }

        [Fact]
        public void MainStartsTheProgramThatTheNewKeyNames()
        {
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The command writes "started" plus a newline into a unique temp file, which proves
            // the process ran.
            SetHome(NewKey, "/bin/sh -c \"echo started > " + output + "\"");

            typeof(RegistryManager).Assembly.EntryPoint.Invoke(null, null);

            // Polls up to 100 times at 100 ms, about ten seconds; the extra sleep below gives echo
            // time to finish writing.
            for (int i = 0; i < 100 && !File.Exists(output); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(100);
            Assert.Equal("started\n", File.ReadAllText(output));
        }

        /// <summary>
        /// The cases show that a quoted path keeps its spaces, arguments are trimmed at the ends
        /// but not inside, a missing argument part gives "", and an unclosed quote gives empty path
        /// and arguments.
        /// </summary>
        [Theory]
        [InlineData("\"/opt/HP Recovery/rm.exe\" /a  /b ", "/opt/HP Recovery/rm.exe", "/a  /b")]
        [InlineData(" /opt/rm.exe /a /b", "/opt/rm.exe", "/a /b")]
        [InlineData("/opt/rm.exe", "/opt/rm.exe", "")]
        [InlineData("\"/opt/HP Recovery/rm.exe /a", "", "")]
        public void SplitsTheValueIntoPathAndArguments(string value, string fileName, string arguments)
        {
            SetHome(NewKey, value);

            Assert.Equal(fileName, RegistryManager.RecoveryManager.FileName);
            Assert.Equal(arguments, RegistryManager.RecoveryManager.Arguments);
        }

        [Fact]
        public void OldKeyIsReadOnlyWhenTheNewOneHoldsNothing()
        {
            SetHome(OldKey, "/old/rm.exe");
            // An empty value on the new key counts as nothing, so the old key's value is used.
            SetHome(NewKey, "");
            Assert.Equal("/old/rm.exe", RegistryManager.RecoveryManager.FileName);

            SetHome(NewKey, "/new/rm.exe");
            Assert.Equal("/new/rm.exe", RegistryManager.RecoveryManager.FileName);
        }

        [Fact]
        public void MainReturnsQuietlyWhenNothingCanBeStarted()
        {
            // Called first with no keys and then with a missing program; the test passes only if
            // neither call throws.
            typeof(RegistryManager).Assembly.EntryPoint.Invoke(null, null);

            SetHome(NewKey, "/no/such/rm.exe /a");
            typeof(RegistryManager).Assembly.EntryPoint.Invoke(null, null);
        }
    }
}
