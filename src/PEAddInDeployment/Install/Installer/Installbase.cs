/*
 * Supplies the shared install and uninstall sequence for add-in installers, with overridable steps
 * that subclasses replace. Install runs Ready, BeforeInstall, InstallFun, AfterInstall and
 * Finished in that order and stops at the first step that returns false. UnInstall runs every step
 * and only combines their results. The default InstallFun replaces the add-in's COM registration
 * through the shared InstallHelper. SameVersionAlreadyInstalled compares MD5 hashes of the main
 * DLL in the source and setup directories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PEAddInDeployment.Install.Installer.Interface;

namespace PEAddInDeployment.Install.Installer
{
    abstract class Installbase : IInstaller
    {
        /// <summary>
        /// One helper instance shared by all steps and subclasses. Its static members are also
        /// reached through this name.
        /// </summary>
        protected readonly InstallHelper InstallHelper = new InstallHelper();

        /// <summary>
        /// Set by subclasses and read by every step. A null value makes both Install and UnInstall
        /// fail.
        /// </summary>
        public virtual IAddinParams AddinParams { get; protected set; }

        public virtual bool Ready()
        {
            // Gate run before both install and uninstall. It checks the environment, then that the
            // parameters are not null, then that the add-in files are present.
            string methodName = "InstallBase.Ready";
            try
            {
                if (!OsParams.IsValidEnvironment)
                {
                    Logger.Instance.I(methodName, "Install Failed! Not a valid deployment environment!");
                    return false;
                }
                if (AddinParams == null)
                {
                    Logger.Instance.I(methodName, "Install Failed! AddinParams is null!");
                    return false;
                }

                bool flag = InstallHelper.CheckFileListExist(AddinParams);
                Logger.Instance.I("Installbase.Ready() CheckFileListExist  ",flag?"success!":"failed!");
                return flag;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "Ready failed!");
                Logger.Instance.W(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        public virtual bool Finished()
        {
            return true;
        }

        public virtual bool Install()
        {
            string methodName = "InstallBase.Install";
            try
            {
                // A null AddinParams already throws on this line, before Ready checks it, and the
                // catch returns false.
                Logger.Instance.I(methodName, "Start Install " + AddinParams.AssemblyName + "!");

                if (!Ready())
                {
                    Logger.Instance.I(methodName, "Install Failed! Ready() is false!");
                    return false;
                }
                if (!BeforeInstall())
                {
                    Logger.Instance.I(methodName, "Install Failed! BeforeInstall() is false!");
                    return false;
                }
                if (!InstallFun())
                {
                    Logger.Instance.I(methodName, "Install Failed! InstallFun() is false!");
                    return false;
                }
                if (!AfterInstall())
                {
                    Logger.Instance.I(methodName, "Install Failed! AfterInstall() is false!");
                    return false;
                }
                if (!Finished())
                {
                    Logger.Instance.I(methodName, "Install Failed! Finished() is false!");
                    return false;
                }

                Logger.Instance.I(methodName, "Install success!");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "Install failed!");
                Logger.Instance.W(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        protected virtual bool BeforeInstall()
        {
            return true;
        }

        protected virtual bool InstallFun()
        {
            string methodName = "InstallBase.InstallFun";
            try
            {
                Logger.Instance.I(methodName, "Donet runtime:" + OsParams.DoNetRuntime);
                Logger.Instance.I(methodName, "PeAddin SrcDir:" + InstallSettings.PeAddinsSrcDir);
                Logger.Instance.I(methodName, "PeAddin SetupPath:" + InstallHelper.PeAddinsSetupDir);
                Logger.Instance.I(methodName, "PeAddin AssemblyInfo:" + AddinParams.AssmblyInfo);
                // Any earlier registration of the same CLSID is removed first, silently and with
                // its result ignored, so AddRegClass starts from an empty class key.
                InstallHelper.DelRegClass(AddinParams, false);
                bool flag = InstallHelper.AddRegClass(AddinParams);

                Logger.Instance.I(methodName, "AddRegClass: " + AddinParams.ClassName + " " + (flag ? "success!" : "failed!"));
                return flag;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "UnInstall failed!");
                Logger.Instance.W(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        protected virtual bool AfterInstall()
        {
            return true;
        }

        public virtual bool UnInstall()
        {
            string methodName = "InstallBase.UnInstall";
            try
            {
                Logger.Instance.I(methodName, "Start UnInstall " + AddinParams.AssemblyName + "!");
                // Unlike Install, every step runs even after a failure, so later steps are not
                // skipped. flag records whether any step failed.
                bool flag = true;
                if (!Ready())
                {
                    Logger.Instance.I(methodName, "UnInstall Failed! Ready() is false!");
                    flag = false;
                }
                if (!BeforeUnInstall())
                {
                    Logger.Instance.I(methodName, "UnInstall Failed! BeforeUnInstall() is false!");
                    flag = false;
                }
                if (!UnInstallFun())
                {
                    Logger.Instance.I(methodName, "UnInstall Failed! UnInstallFun() is false!");
                    flag = false;
                }
                if (!AfterUnInstall())
                {
                    Logger.Instance.I(methodName, "UnInstall Failed! AfterUnInstall() is false!");
                    flag = false;
                }
                if (!Finished())
                {
                    Logger.Instance.I(methodName, "UnInstall Failed! Finished() is false!");
                    flag = false;
                }

                Logger.Instance.I(methodName, "UnInstall " + (flag ? "success!" : "failed!"));
                return flag;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "UnInstall failed!");
                Logger.Instance.W(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        protected virtual bool BeforeUnInstall()
        {
            return true;
        }

        /// <summary>
        /// The base version removes nothing, so the registry entries written by InstallFun stay
        /// unless a subclass overrides this.
        /// </summary>
        protected virtual bool UnInstallFun()
        {
            return true;
        }

        protected virtual bool AfterUnInstall()
        {
            return true;
        }

        public virtual bool SameVersionAlreadyInstalled()
        {
            try
            {
                // Compares the main DLL in the source folder with the copy in the add-in setup
                // folder. Missing files, or any error, count as not installed.
                string srcAddinsFolder = InstallSettings.PeAddinsSrcDir;
                string descAddinsFolder = AddinParams.AddInSetupDir;
                string srcFile = Path.Combine(srcAddinsFolder, AddinParams.AddInDllFile);
                string descFile = Path.Combine(descAddinsFolder, AddinParams.AddInDllFile);

                return DestHasSameFiles(new List<string> {srcFile}, new List<string> {descFile});
            }
            catch
            {
                return false;
            }
        }

        public bool DestHasSameFiles(List<string> srcFiles, List<string> destFiles)
        {
            // Returns true only when each source file has a matching destination path and both
            // files hash equal. An empty source list gives true and an empty destination list
            // gives false.
            try
            {
                if (srcFiles == null || srcFiles.Count == 0)
                {
                    return true;
                }
                if (destFiles == null || destFiles.Count == 0)
                {
                    return false;
                }
                destFiles = destFiles.ConvertAll<string>(o => o.ToLower());
                foreach (string srcFile in srcFiles)
                {
                    try
                    {
                        string srcFileName = Path.GetFileName(srcFile).ToLower();
                        // Matching is a case-insensitive substring test on the full destination
                        // path that takes the first hit. For example, source a.dll would match
                        // c:\x\data.dll.
                        string destFile = destFiles.Find(o => o.Contains(srcFileName));
                        if (string.IsNullOrEmpty(destFile) || !File.Exists(srcFile) || !File.Exists(destFile))
                        {
                            return false;
                        }
                        string md5Src = InstallHelper.GetFileMD5(srcFile);
                        string md5Dest = InstallHelper.GetFileMD5(destFile);
                        // GetFileMD5 returns lowercase hex for both files, so plain string
                        // comparison decides equality.
                        if (md5Src!=md5Dest)
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
