/*
 * Finds every concrete class in the running assembly that implements Interface.IInstaller, keeps
 * one instance per type, and runs them all to install or uninstall. Excute checks the
 * InstallParams and dispatches to Install or UnInstall. Both paths first require
 * OsParams.IsValidEnvironment and at least one registered installer. Install asks each installer
 * whether the same version is already present. If any is not, it stops Explorer, refreshes the
 * setup directory, copies the add-in files there and grants the current user full control, then
 * runs Ready, Install and Finished on every installer and restarts Explorer in a finally block.
 * Once its checks pass, UnInstall stops Explorer, calls UnInstall on each installer, then restarts
 * Explorer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace PEAddInDeployment.Install.Installer
{
    class InstallerManager
    {
        private InstallHelper installHelper = new InstallHelper();
        /// <summary>
        /// Keyed by the concrete runtime type, so at most one instance per class is kept; every
        /// registration path skips a type already present, so the first instance registered for a
        /// type wins.
        /// </summary>
        private readonly Dictionary<Type, Interface.IInstaller> dictInstaller = new Dictionary<Type, Interface.IInstaller>();
        private readonly Assembly assembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// The same path serves as the process to kill and the program to start again, so both
        /// steps target the one Explorer executable in the Windows folder.
        /// </summary>
        private readonly string explorerPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe");

        /// <summary>
        /// Discovery runs here, so later Regester calls can only add types the reflection scan did
        /// not already find.
        /// </summary>
        public InstallerManager()
        {
            LoadInstaller();
        }

        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor; without one
        /// it throws MissingMethodException, since the constraint does not enforce new().
        /// </summary>
        public void Regester<T>() where T : class ,Interface.IInstaller
        {
            if (!dictInstaller.ContainsKey(typeof(T)))
            {
                dictInstaller.Add(typeof(T), Activator.CreateInstance<T>());
            }
        }

        /// <summary>
        /// Uses the instance's runtime type as the key, not the declared type; a null installer is
        /// ignored.
        /// </summary>
        public void Regester(Interface.IInstaller installer)
        {
            if (installer != null&& !dictInstaller.ContainsKey(installer.GetType()))
            {
                dictInstaller.Add(installer.GetType(), installer);
            }
        }

        /// <summary>
        /// Returns false without touching the system when the parameters are null or report
        /// themselves invalid.
        /// </summary>
        public bool Excute(InstallParams installParams)
        {
            const string tag = "";
            if (installParams == null || !installParams.IsValid)
            {
                Logger.Instance.I(tag, "InstallParams is invalid!");
                return false;
            }

            var result = installParams.IsUnstall ? UnInstall() : Install();
            Logger.Instance.I(tag, "PEAddInDeployment " + (installParams.IsUnstall ? "UnInstall " : "Setup ") + (result ? "Success!" : "Failed"));
            return result;
        }

        private bool Install()
        {
            // Declared outside the try so the finally block can read it; it stays false when an
            // early check returns, so Explorer is only restarted if it was killed.
            var needRestart = false;
            try
            {
                if (!OsParams.IsValidEnvironment)
                {
                    Logger.Instance.W("Installation failed. ", "Not a valid deployment environment!");
                    return false;
                }

                if (dictInstaller.Count == 0)
                {
                    Logger.Instance.W("Installation failed. ", "Has no installer!");
                    return false;
                }
                
                var allInstaller = dictInstaller.Values.ToList();

                // One check decides whether the kill-copy-restart step happens; when every
                // installer reports the same version installed, the copy is skipped but Ready,
                // Install and Finished still run.
                needRestart = NeedRestartExplorer(allInstaller);

                if (needRestart)
                {
                    installHelper.KillProcess(explorerPath);

                    InstallHelper.UpdateAddinsSetupDir();
                    // A copy failure returns before any installer runs, and the finally block
                    // still restarts Explorer.
                    if (!CopyAddinFolderToSetupPath())
                    {
                        return false;
                    }
                }

                Logger.Instance.W("InstallerManager.Install() ", "allInstaller count = " + allInstaller.Count);
                var result = true;

                foreach (var installer in allInstaller)
                {
                    var type = installer.GetType();
                    var typeName = type.Name;

                    Logger.Instance.I("InstallerManager.Install " + typeName + " begin.", "========================================");
                   
                    // All three steps are called even if an earlier one failed, and one installer
                    // failing does not stop the rest; for example, Ready true, Install false and
                    // Finished true makes result false for good.
                    var ready = installer.Ready();
                    Logger.Instance.W(typeName, "Ready() " + (ready ? "success!" : "failed!"));

                    var install = installer.Install();
                    Logger.Instance.W(typeName, "Install() " + (install ? "success!" : "failed!"));

                    var finish = installer.Finished();
                    Logger.Instance.W(typeName, "Finished() " + (finish ? "success!" : "failed!"));

                    result &= (ready && install && finish);

                    Logger.Instance.I("InstallerManager.Install " + typeName + "end.", "========================================");
                }
                return result;

            }
            catch (Exception ex)
            {
                // An exception from any installer ends the loop at once, so the remaining
                // installers are not run.
                Logger.Instance.W("InstallerManager.LoadInstaller Exception=", ex.Message, ex);
                return false;
            }
            finally
            {
                // The nested try keeps a restart failure from escaping the finally block and
                // replacing the method's return value.
                try
                {
                    if (needRestart)
                    {
                        installHelper.StartProcess(explorerPath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.W("InstallerManager.Install.finally Exception=", ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Returns true at the first installer that is not already at the same version, and also on
        /// any exception, so an unclear state takes the full copy-and-restart path.
        /// </summary>
        private bool NeedRestartExplorer(List<Interface.IInstaller> allInstaller)
        {
            try
            {
                foreach (var installer in allInstaller)
                {
                    if (!installer.SameVersionAlreadyInstalled())
                    {
                        return true;
                    }
                }

                return false;
            }
            catch 
            {
                return true;
            }
        }

        private bool UnInstall()
        {
            if (!OsParams.IsValidEnvironment)
            {
                Logger.Instance.W("Uninstall failed. ", "Not a valid deployment environment!");
                return false;
            }

            if (dictInstaller.Count == 0)
            {
                Logger.Instance.W("Uninstall failed. ", "Has no installer!");
                return false;
            }

            // Stopping Explorer happens outside the try, so a failure here leaves Explorer stopped
            // and skips every uninstall.
            installHelper.KillProcess(explorerPath);

            bool result = true;

            try
            {
                // Every installer's UnInstall is called even after one returns false; an exception
                // instead propagates to the caller after Explorer is restarted.
                foreach (var installer in dictInstaller.Values)
                {
                    var res = installer.UnInstall();
                    result &= res;
                }
            }
            finally
            {
                installHelper.StartProcess(explorerPath);
            }

            return result;
        }

        private void LoadInstaller()
        {
            try
            {
                var types = assembly.GetTypes();
                foreach (var type in types)
                {
                    var interfaces = new List<Type>(type.GetInterfaces());
                    // GetInterfaces includes inherited interfaces, so subclasses of an installer
                    // base class are picked up too; each must have a public parameterless
                    // constructor, and any exception ends the whole scan while keeping the types
                    // already registered.
                    if (type.IsClass && !type.IsAbstract && interfaces.Contains(typeof(Interface.IInstaller)))
                    {
                        RegesterInstaller(Activator.CreateInstance(type));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.W("InstallerManager.LoadInstaller Exception=", ex.Message, ex);
            }
        }

        private void RegesterInstaller(object  installer)
        {
            var ins = installer as Interface.IInstaller;

            if (ins != null&& !dictInstaller.ContainsKey(ins.GetType()))
            {
                dictInstaller.Add(installer.GetType(), ins);
            }
        }

        /// <summary>
        /// Only top-level files are counted by GetFiles, so a source directory holding only
        /// subfolders fails here; ShellConfigManager.PeShellConfig is handed to CopyFolder as a
        /// file to leave out.
        /// </summary>
        public bool CopyAddinFolderToSetupPath()
        {
            const string tag = "InstallerManager.CopyAddinFolderToSetupPath";

            try
            {
                var srcPath = InstallSettings.PeAddinsSrcDir;
                var setupPath = InstallHelper.PeAddinsSetupDir;

                if (!Directory.Exists(srcPath))
                {
                    Logger.Instance.I(tag, "Install Failed! PeAddins SrcPath is not exist.");
                    return false;
                }

                var copyFiles = Directory.GetFiles(srcPath);
                if (copyFiles.Length < 1)
                {
                    Logger.Instance.I(tag, "Install Failed! PeAddins SrcPath is empty.");
                    return false;
                }

                var ignoreFiles = new List<string>() { global::PEShellExt.Manager.ShellConfigManager.PeShellConfig };

                var res = installHelper.CopyFolder(srcPath, setupPath, ignoreFiles);

                Logger.Instance.I(tag, "CopyAddinFolderToSetupPath: " + (res ? "Success!" : "Failed"));

                // Runs even when the copy reported failure; the return value still reflects only
                // the copy.
                SetAccessRule(setupPath);
                return res;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(tag, "CopyAddinFolderToSetupPath Failed!");
                Logger.Instance.W(tag + " Exception=", ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Creates the directory if it is missing, then grants full control to the current
        /// Environment.UserName; all failures are only logged.
        /// </summary>
        private void SetAccessRule(string setupPath)
        {
            try
            {
                const string tag = "InstallerManager.SetAccessRule";
                var userName = Environment.UserName;

                if (!Directory.Exists(setupPath))
                {
                    Directory.CreateDirectory(setupPath);
                }
                var ret = AccessControlHelper.SetFullControlAccessRule(userName, setupPath, true);

                Logger.Instance.I(tag, "Current user:  " + userName + "   SetAccessRule: " + (ret ? "Success!" : "Failed"));
            }
            catch (Exception ex)
            {
                Logger.Instance.W("InstallerManager.LoadInstaller Exception=", ex.Message, ex);
            }
        }

        /// <summary>
        /// Calls Install and UnInstall directly, bypassing the parameter check in Excute.
        /// </summary>
        public static void Test()
        {
            var manager = new InstallerManager();
            var installers = manager.dictInstaller;
          
            var test1 = manager.Install();
            var test2 = manager.UnInstall();
        }
    }
}
