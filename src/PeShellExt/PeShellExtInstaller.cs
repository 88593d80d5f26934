/*
 * Sets its shell-extension parameters on construction, and on uninstall removes its registry class
 * and clears the shell-extension cache.
 */
namespace PEAddInDeployment.Install.Installer.PEShellExt
{
    /// <summary>
    /// Deploys the shell context-menu extension; InstallerManager.LoadInstaller finds it.
    /// </summary>
    class PeShellExtInstaller : Installbase
    {
        public PeShellExtInstaller()
        {
            AddinParams = new PeShellExtParams();
        }

        protected override bool UnInstallFun()
        {
            // Both calls run before their results are combined, so a failed registry delete still
            // lets the cache cleanup happen.
            bool delRegClass = InstallHelper.DelRegClass(AddinParams);
            bool delShellExtCache = InstallHelper.DelShellExtCache(AddinParams);
            return delRegClass && delShellExtCache;
        }
    }
}
