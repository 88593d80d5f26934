/*
 * Add-in installer contract over IAddinParams; each step reports success as a bool.
 */
namespace PEAddInDeployment.Install.Installer.Interface
{
    internal interface IInstaller
    {
        IAddinParams AddinParams { get; }

        bool Finished();

        bool Install();

        bool Ready();

        bool SameVersionAlreadyInstalled();

        bool UnInstall();
    }
}
