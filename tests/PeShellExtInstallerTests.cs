/*
 * Tests the shell-extension installer against the real registry and the real source and setup
 * folders named by InstallSettings.PeAddinsSrcDir and InstallHelper.PeAddinsSetupDir. The
 * constructor runs Dispose, so each test starts with both folders gone even after an earlier
 * failed run, and Dispose removes them again afterwards. Registry tests create keys under
 * CurrentUser and LocalMachine and delete them before they end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using PEAddInDeployment.Install;
using PEAddInDeployment.Install.Installer;
using PEAddInDeployment.Install.Installer.Interface;
using PEAddInDeployment.Install.Installer.PEShellExt;
using Xunit;

namespace PEAddInDeployment.Tests
{
    public class PeShellExtInstallerTests : IDisposable
    {
        /// <summary>
        /// Class key that AddRegClass must create and UnInstall must remove, read under
        /// LocalMachine through VersionInfo.OpenBaseKey.
        /// </summary>
        private const string ClsidKey = @"SOFTWARE\Classes\CLSID\{098A124A-AA1C-38C8-A65E-D1199A14516A}";
        private const string CacheKey = @"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Cached";
        /// <summary>
        /// Only the DLL matching the OS bitness is expected as CodeBase and is used by the
        /// same-version check.
        /// </summary>
        private static readonly string DllFile = Environment.Is64BitOperatingSystem ? "PEShellExt_x64.dll" : "PEShellExt_x86.dll";
        /// <summary>
        /// Every file the add-in folder must hold, both bitness builds included; the copy and
        /// file-list tests compare against it.
        /// </summary>
        private static readonly string[] AddInDlls = { "PEShellBase.dll", "PEShellBusiness.dll", "PEShellExt_x86.dll", "PEShellExt_x64.dll" };
        private readonly PeShellExtInstaller installer = new PeShellExtInstaller();

        public PeShellExtInstallerTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            foreach (var dir in new[] { InstallSettings.PeAddinsSrcDir, InstallHelper.PeAddinsSetupDir })
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        private static void WriteFiles(string dir, IEnumerable<string> names, string content)
        {
            Directory.CreateDirectory(dir);
            foreach (var name in names)
            {
                File.WriteAllText(Path.Combine(dir, name), content);
            }
        }

        [Fact]
        public void InstallerManagerFindsTheShellExtInstaller()
        {
            // The private dictInstaller field is read by reflection, so renaming it breaks this
            // test. The manager must register exactly one installer, this shell extension's.
            var field = typeof(InstallerManager).GetField("dictInstaller", BindingFlags.NonPublic | BindingFlags.Instance);
            var installers = (Dictionary<Type, IInstaller>)field.GetValue(new InstallerManager());

            Assert.Equal(new[] { typeof(PeShellExtInstaller) }, installers.Keys.ToArray());
        }

        [Fact]
        public void InstallRegistersTheComClassAndUninstallRemovesItWithItsCache()
        {
            // Two cached values are added, one named with this class's GUID and one with an
            // unrelated GUID, to show that UnInstall removes only the matching one.
            var cache = Registry.CurrentUser.CreateSubKey(CacheKey);
            cache.SetValue("{098A124A-AA1C-38C8-A65E-D1199A14516A} {000214E4-0000-0000-C000-000000000046} 0xFFFF", new byte[] { 1 });
            cache.SetValue("{11111111-2222-3333-4444-555555555555} {000214E4-0000-0000-C000-000000000046} 0xFFFF", new byte[] { 2 });

            Assert.True(new InstallHelper().AddRegClass(installer.AddinParams));

            var clsid = VersionInfo.OpenBaseKey(RegistryHive.LocalMachine).OpenSubKey(ClsidKey);
            Assert.Equal("PEShellExt.PeContextMenuExtension", clsid.OpenSubKey("ProgId").GetValue(""));
            var server = clsid.OpenSubKey("InprocServer32");
            Assert.Equal("PEShellExt.PeContextMenuExtension", server.GetValue("Class"));
            Assert.Equal("PEShellExt, Version=1.0.0.0, Culture=neutral, PublicKeyToken=e587f222c714508b", server.GetValue("Assembly"));
            Assert.Equal(OsParams.DoNetRuntime, server.GetValue("RuntimeVersion"));
            // CodeBase is checked by suffix only, with a forward slash before the bitness DLL
            // name.
            Assert.EndsWith("PeAddins/" + DllFile, (string)server.GetValue("CodeBase"));

            installer.UnInstall();

            Assert.Null(VersionInfo.OpenBaseKey(RegistryHive.LocalMachine).OpenSubKey(ClsidKey));
            // Only the unrelated cached value survives.
            Assert.Equal(new[] { "{11111111-2222-3333-4444-555555555555} {000214E4-0000-0000-C000-000000000046} 0xFFFF" },
                Registry.CurrentUser.OpenSubKey(CacheKey).GetValueNames());
            Registry.CurrentUser.DeleteSubKeyTree(CacheKey);
        }

        [Fact]
        public void CopyAddinFolderCopiesAllButTheShellConfigAndNeedsAFilledSource()
        {
            var manager = new InstallerManager();
            // The copy fails while the source folder is missing, and again while it exists but is
            // empty.
            Assert.False(manager.CopyAddinFolderToSetupPath());

            Directory.CreateDirectory(InstallSettings.PeAddinsSrcDir);
            Assert.False(manager.CopyAddinFolderToSetupPath());

            WriteFiles(InstallSettings.PeAddinsSrcDir, AddInDlls.Concat(new[] { global::PEShellExt.Manager.ShellConfigManager.PeShellConfig }), "x");
            Assert.True(manager.CopyAddinFolderToSetupPath());

            // Every DLL reaches the setup folder but the shell config file is left behind. Both
            // sides are sorted, so order does not matter.
            Assert.Equal(AddInDlls.OrderBy(o => o), Directory.GetFiles(InstallHelper.PeAddinsSetupDir).Select(Path.GetFileName).OrderBy(o => o));
        }

        /// <summary>
        /// Ready and InstallFun always succeed, and AfterInstall returns the given flag, so only
        /// that step decides the result of Install.
        /// </summary>
        private class StepsInstaller : Installbase
        {
            private readonly bool afterInstall;

            public StepsInstaller(bool afterInstall)
            {
                this.afterInstall = afterInstall;
                AddinParams = new PeShellExtParams();
            }

            public override bool Ready()
            {
                return true;
            }

            protected override bool InstallFun()
            {
                return true;
            }

            protected override bool AfterInstall()
            {
                return afterInstall;
            }
        }

        [Fact]
        public void InstallFailsWhenAfterInstallFails()
        {
            Assert.True(new StepsInstaller(true).Install());
            // Install returns false when AfterInstall alone fails.
            Assert.False(new StepsInstaller(false).Install());
        }

        [Fact]
        public void ReadyNeedsEveryDllInTheSetupFolder()
        {
            var helper = new InstallHelper();
            WriteFiles(InstallHelper.PeAddinsSetupDir, AddInDlls, "x");
            // Passes while all four DLLs are present.
            Assert.True(helper.CheckFileListExist(installer.AddinParams));

            File.Delete(Path.Combine(InstallHelper.PeAddinsSetupDir, "PEShellBusiness.dll"));
            // A single missing DLL fails the check: PEShellBusiness.dll here, and later the
            // bitness DLL.
            Assert.False(helper.CheckFileListExist(installer.AddinParams));

            WriteFiles(InstallHelper.PeAddinsSetupDir, new[] { "PEShellBusiness.dll" }, "x");
            File.Delete(Path.Combine(InstallHelper.PeAddinsSetupDir, DllFile));
            Assert.False(helper.CheckFileListExist(installer.AddinParams));
        }

        [Fact]
        public void SameVersionNeedsTheSameDllInTheSetupFolder()
        {
            WriteFiles(InstallSettings.PeAddinsSrcDir, new[] { DllFile }, "new");
            // A DLL in the source folder with nothing in setup is not the same version.
            Assert.False(installer.SameVersionAlreadyInstalled());

            WriteFiles(InstallHelper.PeAddinsSetupDir, new[] { DllFile }, "old");
            // A setup file with the same name but other content still counts as different, so more
            // than names is compared.
            Assert.False(installer.SameVersionAlreadyInstalled());

            // DestHasSameFiles lowercases the destination paths: only an all-lowercase path can match here.
            var dest = Path.Combine(Path.GetTempPath(), "peaddins-" + Guid.NewGuid().ToString("n"));
            var src = new List<string> { Path.Combine(InstallSettings.PeAddinsSrcDir, DllFile) };
            var destFiles = new List<string> { Path.Combine(dest, DllFile.ToLower()) };
            WriteFiles(dest, new[] { DllFile.ToLower() }, "new");
            // Equal content passes, and rewriting the destination with other content makes the
            // same call fail.
            Assert.True(installer.DestHasSameFiles(src, destFiles));

            WriteFiles(dest, new[] { DllFile.ToLower() }, "old");
            Assert.False(installer.DestHasSameFiles(src, destFiles));
            Directory.Delete(dest, true);
        }

        [Fact]
        public void RuntimeVersionNeedsRegAsmUnderTheInstallRoot()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("n"));
            var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\.NETFramework");
            key.SetValue("InstallRoot", root);
            // GetRuntimeVersion reads InstallRoot from the .NETFramework key and returns an empty
            // string while no RegAsm.exe exists under it.
            Assert.Equal("", VersionInfo.GetRuntimeVersion());

            WriteFiles(Path.Combine(root, "v4.0.30319"), new[] { "RegAsm.exe" }, "x");
            // Once RegAsm.exe sits in the v4.0.30319 subfolder, that folder name is returned.
            Assert.Equal("v4.0.30319", VersionInfo.GetRuntimeVersion());

            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\.NETFramework");
            Directory.Delete(root, true);
        }
    }
}
