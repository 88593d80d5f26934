/*
 * Checks that InstallerManager.Excute refuses a command line InstallParams rejects and logs why in
 * today's file under ExeDir\Log. Parallel runs are off assembly-wide because test classes share
 * registry keys, folders, console and logs.
 */
using System.IO;
using System.Text;
using PEAddInDeployment.Install.Installer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PEAddInDeployment.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void WrongCommandLineIsRefusedAndLogged()
        {
            var logFile = Path.Combine(InstallSettings.ExeDir, "Log", System.DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Only text appended after this length is searched, so earlier entries cannot pass the
            // check.
            var before = File.Exists(logFile) ? File.ReadAllText(logFile, Encoding.Unicode).Length : 0;

            var result = new InstallerManager().Excute(new InstallParams(new[] { "setup", "PDFelement 7 Pro", "pro" }));

            Assert.False(result);
            Assert.Contains("InstallParams is invalid!", File.ReadAllText(logFile, Encoding.Unicode).Substring(before));
        }
    }
}
