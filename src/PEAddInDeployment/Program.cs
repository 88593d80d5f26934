/*
 * Runs the installer with the parsed arguments, disposes the log, then returns 0 on success or 1
 * otherwise.
 */
using PEAddInDeployment.Install.Installer;

namespace PEAddInDeployment
{
    class Program
    {
        static int Main(string[] args)
        {
            var result = new InstallerManager().Excute(new InstallParams(args));
            Logger.Instance.Dispose();
            return result ? 0 : 1;
        }
    }
}
