/*
 * Registers and removes a .NET COM add-in for Excel, Word and PowerPoint by writing and deleting
 * registry keys directly. Excute stores the parameters in the static InstallParams field and then
 * calls SetupAddIn or UnInstall. Both ask VersionInfo for the OS bitness and the installed Office
 * versions, then decide whether to target the 32-bit-on-64-bit registry view. Setup then writes
 * the CLSID entries in AddRegClass and the per-application Addins keys in AddRegOfficeAddInInfo,
 * and uninstall deletes both. SetupAll is a separate path that locates the PDF application through
 * its open command, copies two export DLLs for Office 2007 and runs regasm. RunCmd hands its
 * command line to a worker thread through the static _runCmds field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using PEAddInDeployment.Compacts.Utilities;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Globalization;

namespace PEAddInDeployment.Install
{
    /// <summary>
    /// Every member is static, and InstallParams and _runCmds hold process-wide state, so
    /// overlapping install or uninstall runs in one process would share and overwrite it.
    /// </summary>
    static class Install
    {
        #region 成员变量

        //OFFICE Add-In
        private static readonly string BuildVersionRep = "[buildVersion]";
        /// <summary>
        /// The three placeholder tokens are substituted by AddRegClass into AssemblyInfo, and the
        /// order of the Replace calls there does not matter because the tokens never overlap.
        /// </summary>
        private static readonly string AssemblyNameRep = "[AssemblyName]";
        private static readonly string PublicTokenRep = "[PublicKeyToken]";
        /// <summary>
        /// Worked value: with AddInAssemblyName, AddInBuildVersionX86 and AddInPublicToken this
        /// becomes "PEOfficeAddIn, Version=1.0.6859.32006, Culture=neutral, PublicKeyToken=null",
        /// which is the text stored in the Assembly value under InprocServer32.
        /// </summary>
        private static readonly string AssemblyInfo = AssemblyNameRep + ", Version=" + BuildVersionRep + ", Culture=neutral, PublicKeyToken=" + PublicTokenRep;

        private static readonly string AddInAssemblyName = "PEOfficeAddIn";
        /// <summary>
        /// Used as the CLSID key name when registering and when deleting, so both paths must keep
        /// the same value.
        /// </summary>
        private static readonly string AddInClassGuid = "{0AB6CE26-ED92-47B3-AC4A-24BCECE80A53}";
        /// <summary>
        /// Written as the ProgId, as the Class value and as the final segment of every Office
        /// Addins key path.
        /// </summary>
        private static readonly string AddInClassName = "PEOfficeAddIn.Connect";
        /// <summary>
        /// SetupAddIn picks the x86 build version whenever 32-bit Office is detected, and the x64
        /// version otherwise.
        /// </summary>
        private static readonly string AddInBuildVersionX86 = "1.0.6859.32006";
        private static readonly string AddInBuildVersionX64 = "1.0.6860.23340";

        private static readonly string AddInFolder = "AddIns";
        /// <summary>
        /// File names inside the folder returned by GetAddInFilePath, and SetupAddIn chooses one of
        /// the two by bitness.
        /// </summary>
        private static readonly string AddInPathX86 = "PEOfficeAddIn_x86.dll";
        private static readonly string AddInPathX64 = "PEOfficeAddIn_x64.dll";
        /// <summary>
        /// NeedSetupPdfXps checks for these names, while CopyPdfAndXpsDlls repeats the same names
        /// as local literals.
        /// </summary>
        private static readonly string PdfDllFile = "EXP_PDF.dll";
        private static readonly string XpsDllFile = "EXP_XPS.dll";
        /// <summary>
        /// The literal text "null" goes into the PublicKeyToken part of the assembly display name,
        /// which .NET reads as an assembly without a strong name.
        /// </summary>
        private static readonly string AddInPublicToken = "null";

        //ShellExt
        private static readonly string ShellExtAssemblyName = "PEShellExt";
        /// <summary>
        /// This constant and the shell extension constants that follow feed AddRegShellExt and
        /// UninstallShellExt only.
        /// </summary>
        private static readonly string PEContentMenuExtensionClassName = "PEShellExt.PEContextMenuExtension";
        private static readonly string PEContentMenuExtensionGuid = "{098A124A-AA1C-38C8-A65E-D1199A14516A}";
        private static readonly string ShellExtPathX86 = "PEShellExt_x86.dll";
        private static readonly string ShellExtPathX64 = "PEShellExt_x64.dll";
        private static readonly string ShellExtVersion = "1.0.0.0";
        private static readonly string ShellExtPublicToken = "e587f222c714508b";
        /// <summary>
        /// Gives "" rather than null when InstallParams or its directory is missing, so callers
        /// only have to test IsNullOrEmpty.
        /// </summary>
        private static string ShellExtSetupDir {
            get
            {
                var path = InstallParams == null ? "" : InstallParams.ShellExtSetupDir;
                path = path ?? "";
                return path;
            }
        }

        private static string pathPre = "file:///";

        #endregion

        #region Setup PDFElement
        /// <summary>
        /// 激活PDFElement，再使用右键菜单打开pdf时经常遇到打开后被立刻关掉的情况
        /// </summary>
        /// <param name="lpCmdLine"></param>
        /// <param name="uCmdShow"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll")]
        static extern uint WinExec(string lpCmdLine, uint uCmdShow);
        /// <summary>
        /// The Win32 show-window value passed to WinExec, so the started program's window is shown.
        /// </summary>
        private static readonly uint SW_SHOW = 5;

        /// <summary>
        /// Independent of Excute: it first handles the Office 2007 DLL copy and then runs regasm
        /// and writes the Addins keys under the native HKLM view.
        /// </summary>
        public static void SetupAll()
        {
            SetupPdfAndxpsAddIn();
            SetupWsOfficeAddIn();
        }

        #region Setup PDF and Xps
        private static void SetupPdfAndxpsAddIn()
        {
            // Worked value: on a 64-bit Windows 7 the placeholder becomes " (X86)", giving
            // C:\Program Files (X86)\Common Files\microsoft shared\OFFICE12, and on XP or 32-bit
            // systems it is simply removed.
            var officeCommonFilesPath = @"C:\Program Files[win7SetupPart]\Common Files\microsoft shared\OFFICE12";
            var flag = "[win7SetupPart]";
            var win7SetupPart = " (X86)";

            OsVersion osVersion = VersionInfo.CurOsVersion;
            OfficeVersion[] setupedOffices = VersionInfo.SetupedOffices;

            // With no Office detected there is nothing to copy.
            if (setupedOffices == null || setupedOffices.Length < 1)
            {
                return;
            }
            List<OfficeVersion> setupedOfficeList = new List<OfficeVersion>(setupedOffices);

            // The DLL copy is only done when Office 2007 is among the installed versions.
            if (setupedOfficeList.Contains(OfficeVersion.Office2007))// Office 2007 need this.
            {
                if (osVersion == OsVersion.Others)
                {
                    return;
                }

                // XP is treated like a 32-bit system whatever its bitness, so no " (X86)" suffix
                // is inserted for it.
                if (osVersion == OsVersion.WinXp || VersionInfo.CurOsBits == OsBits.X86)
                {
                    win7SetupPart = "";
                }

                officeCommonFilesPath = officeCommonFilesPath.Replace(flag, win7SetupPart);

                // The source is the PDF application's install directory; CopyPdfAndXpsDlls returns
                // false when either directory is missing, and that result is ignored here.
                CopyPdfAndXpsDlls(GetPdfSetupPath(), officeCommonFilesPath);
            }
        }

        /// <summary>
        /// Turns the executable path from GetPdfAppPath into its directory, and gives "" when the
        /// application is not found or anything throws.
        /// </summary>
        private static string GetPdfSetupPath()
        {
            try
            {
                string pdfAppPath = GetPdfAppPath();

                if (!string.IsNullOrEmpty(pdfAppPath) && File.Exists(pdfAppPath))
                {
                    // GetPdfAppPath has already turned backslashes into forward slashes, which is
                    // why the cut is at the last "/". For example "c:/apps/pdf/app.exe" becomes
                    // "c:/apps/pdf". The result stays lowercased with forward slashes.
                    return pdfAppPath.Substring(0, pdfAppPath.LastIndexOf("/", StringComparison.Ordinal)).Replace("\"", "");
                }
            }
            catch (Exception)
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// Query PDFelement.exe Path.
        /// </summary>
        /// <returns>exe path</returns>
        private static string GetPdfAppPath()
        {
            try
            {
                string pdfappVersion = "7";
                // The editions are tried in this order and the first key found wins, so the Pro
                // edition takes priority; the empty edition matches the key with only the version
                // suffix.
                string[] pdfappEditions = { "Pro", "Business", "" };
                string keyPath = @"SyromexPDF.Document{0}{1}\shell\open\command";

                RegistryKey registryKey = null;

                foreach (string pdfappEdition in pdfappEditions)
                {
                    // For example, version "7" with edition "Pro" appends "7Pro" to the ProgID
                    // stem, and the empty edition appends just "7".
                    string path = string.Format(keyPath, pdfappVersion, pdfappEdition);
                    registryKey = Registry.ClassesRoot.OpenSubKey(path);

                    if (registryKey != null)
                    {
                        break;
                    }
                }


                if (registryKey != null)
                {
                    var obj = registryKey.GetValue("") as string;

                    if (!string.IsNullOrEmpty(obj))
                    {
                        // A command without any backslash is treated as not found.
                        if (obj.Contains(@"\"))
                        {
                            // Worked trace: "\"C:\Apps\App.exe\" \"%1\"" is lowercased, the
                            // trailing `" "%1"` is removed, backslashes become slashes and the
                            // remaining quote goes, leaving "c:/apps/app.exe". The `%1` removal
                            // must come before the quote removal, because it matches the quotes.
                            obj = obj.ToLower().Replace("\" \"%1\"", "").Replace(@"\", "/").Replace(pathPre, "").Replace("\"", "");

                            if (File.Exists(obj))
                            {
                                return obj;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Finds the registered add-in DLL by reading CodeBase from the class's InprocServer32 key
        /// under HKCR, checking the Wow6432Node copy when the plain key is absent. Gives "" unless
        /// the resulting file exists.
        /// </summary>
        public static string GetAddInPath()
        {
            try
            {
                var classpath = @"CLSID\{0AB6CE26-ED92-47B3-AC4A-24BCECE80A53}\InprocServer32";
                var wow6432Node = @"Wow6432Node\CLSID\{0AB6CE26-ED92-47B3-AC4A-24BCECE80A53}\InprocServer32";
                var codeBaseStr = "CodeBase";

                var subKey = Registry.ClassesRoot.OpenSubKey(classpath) ?? Registry.ClassesRoot.OpenSubKey(wow6432Node);
                if (subKey != null)
                {
                    var outPath = "";
                    var valueNames = new List<string>(subKey.GetValueNames());
                    // List.Contains is case-sensitive, so only the exact, all-lowercase and
                    // all-uppercase spellings of "CodeBase" pass this test.
                    if (valueNames.Contains(codeBaseStr) || valueNames.Contains(codeBaseStr.ToLower()) || valueNames.Contains(codeBaseStr.ToUpper()))
                    {
                        outPath = subKey.GetValue(codeBaseStr) as string;
                        if (!string.IsNullOrEmpty(outPath))
                        {
                            outPath = outPath.ToLower().Replace(pathPre, "");
                        }
                    }

                    if (!string.IsNullOrEmpty(outPath) && File.Exists(outPath))
                    {
                        return outPath;
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
            return "";
        }

        #endregion

        #region Setup Word Excel PPT Addins

        /// <summary>
        /// Both steps run in install mode; the uninstall variants exist only through the optional
        /// flags.
        /// </summary>
        static void SetupWsOfficeAddIn()
        {
            RegComDll(false);
            RegWsOfficeAddIn(false);
        }

        /// <summary>
        /// Finds the .NET Framework folder from HKLM InstallRoot, walks its subfolders and runs
        /// regasm.exe from the first one that has it, as long as the add-in DLL exists. The /u
        /// switch is added for uninstall. Nothing runs and nothing is reported when any lookup
        /// fails.
        /// </summary>
        private static void RegComDll(bool uninstall = false)
        {
            // When GetPdfSetupPath returns "", Path.Combine yields the relative
            // "AddIns\PEOfficeAddIn.dll", which File.Exists resolves against the current
            // directory.
            var dllPath = Path.Combine(GetPdfSetupPath(), @"AddIns\PEOfficeAddIn.dll");
            var netRegRoot = @"SOFTWARE\Microsoft\.NETFramework";
            var InstallRoot = "InstallRoot";
            var regasm = "regasm.exe";
            var regasmOption = uninstall ? " /u" : "";

            using (var netKey = Registry.LocalMachine.OpenSubKey(netRegRoot))
            if (netKey != null)
            {
                var installRootPath = netKey.GetValue(InstallRoot) as string;
                if (!string.IsNullOrEmpty(installRootPath))
                {
                    if (Directory.Exists(installRootPath))
                    {
                        var rootDir = new DirectoryInfo(installRootPath);
                        foreach (var directoryInfo in rootDir.GetDirectories())
                        {
                            var regasmPath = Path.Combine(directoryInfo.FullName, regasm);
                            if (File.Exists(regasmPath) && File.Exists(dllPath))
                            {
                                // The command has the form "\"<regasm>\" /u \"<dll>\"" and goes
                                // through RunCmd, which blocks for about 2.3 seconds and does not
                                // report regasm's result.
                                RunCmd("\"" + regasmPath + "\"" + regasmOption + " \"" + dllPath + "\"");
                                // Only the first framework folder in GetDirectories order that
                                // holds regasm.exe is used.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each of Excel, Word and PowerPoint it opens or creates
        /// HKLM\SOFTWARE\Microsoft\Office\&lt;app&gt;\Addins\PEOfficeAddIn.Connect in the process's
        /// own registry view. In install mode it writes the description, friendly name and
        /// LoadBehavior 3, which Office reads as load at startup. In uninstall mode it deletes the
        /// key tree.
        /// </summary>
        private static void RegWsOfficeAddIn(bool uninstall = false)
        {
            var addInFriendlyName = GetAddInName();
            var regWow6432NodeRoot = @"SOFTWARE\Microsoft\Office\[AppType]\Addins\PEOfficeAddIn.Connect";

            string[] appTypes = { "Excel", "Word", "PowerPoint" };
            // These three arrays are parallel: index i pairs a value name with its value and
            // registry kind, so they must stay the same length and order.
            string[] regkeys = { "Description", "FriendlyName", "LoadBehavior" };
            object[] regValues = { addInFriendlyName, addInFriendlyName, 3 };
            RegistryValueKind[] regKeyTypes = { RegistryValueKind.String, RegistryValueKind.String, RegistryValueKind.DWord };

            foreach (string appType in appTypes)
            {
                string keyPath = regWow6432NodeRoot.Replace("[AppType]", appType);

                var appTypeAddInKey = Registry.LocalMachine.OpenSubKey(keyPath);
                // In uninstall mode the first missing key ends the whole loop, so applications
                // later in appTypes are not visited.
                if (appTypeAddInKey == null & uninstall) break;

                // OpenSubKey without the writable flag returns a read-only key, so SetValue on an
                // existing key can throw; a newly created key is writable.
                appTypeAddInKey = appTypeAddInKey ?? Registry.LocalMachine.CreateSubKey(keyPath);
                if (appTypeAddInKey != null)
                {
                    if (!uninstall)
                    {
                        for (int i = 0; i < regkeys.Length; i++)
                        {
                            appTypeAddInKey.SetValue(regkeys[i], regValues[i], regKeyTypes[i]);
                        }
                    }
                    else
                    {
                        Registry.LocalMachine.DeleteSubKeyTree(keyPath);
                    }
                }
            }
        }

        /// <summary>
        /// Picks a localized friendly name by testing the installed UI culture first and then the
        /// thread culture against language prefixes. For example "zh-cn" contains "zh-" and gets
        /// the Chinese text, whose wording depends on InstallParams.IsExpert. "en-us" gets the
        /// English entry. The invariant culture name "" matches no key and falls through to the
        /// English default.
        /// </summary>
        private static string GetAddInName()
        {
            var cnText = ((InstallParams != null) && InstallParams.IsExpert) ? "万兴PDF专家 Add-In" : "PDFelement 7 Add-In";
            var dictAppName = new Dictionary<string, string>
            {
                { "en-", "PDFelement 7 Add-In" },
                { "zh-", cnText },
                { "nl-", "PDFelement 7 Add-in" },
                { "fr-", "Complément PDFelement 7" },
                { "de-", "PDFelement 7 Add-In" },
                { "it-", "PDFelement 7 Add-In" },
                { "ja-", "PDFelement 7 アドイン" },
                { "pt-", "Add-In de PDFelement 7" },
                { "es-", "Complemento PDFelement 7" },
                { "ru-", "PDFelement 7 Add-In" },
                { "ko-", "PDFelement 7 Add-In" },
            };

            CultureInfo cultureInfo1 = CultureInfo.InstalledUICulture;
            Thread currentThread = Thread.CurrentThread;
            CultureInfo cultureInfo2 = currentThread.CurrentCulture;

            string CulUI = cultureInfo1.Name.ToLower();
            string Cul = cultureInfo2.Name.ToLower();
            string[] cultures = { CulUI, Cul };

            List<string> cultureList = new List<string>(dictAppName.Keys);

            foreach (var culture in cultures)
            {
                // Contains rather than StartsWith is used, so a key matches anywhere in the
                // lowercased culture name.
                var radCulture = cultureList.Find(o => culture.Contains(o));

                if (!string.IsNullOrEmpty(radCulture))
                {
                    return dictAppName[radCulture];
                }
            }

            return "PDFelement 7 Add-In";
        }

        #endregion

        #endregion

        /// <summary>
        /// Log prefix for the current run, chosen from the IsUnstall flag; with no InstallParams it
        /// reports setup.
        /// </summary>
        private static string Tag
        {
            get{
                if (InstallParams != null && InstallParams.IsUnstall)
                {
                    return "Install.UnInstall ";
                }
                else
                {
                    return "Install.SetupAddIn ";
                }
            } 
        }

        #region Excce Method

        private static void OpenFileByExplorer(string pdfFile)
        {
            var sysFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.System);
            var command = "explorer.exe";

            if (!string.IsNullOrEmpty(sysFolder) && Directory.Exists(sysFolder))
            {
                sysFolder = new FileInfo(sysFolder).DirectoryName;
                if (!string.IsNullOrEmpty(sysFolder) && Directory.Exists(sysFolder))
                {
                    command = "\"" + Path.Combine(sysFolder, command) + "\"";

                    RunCmd(command + " \"" + pdfFile + "\"");
                }
            }
        }

        /// <summary>
        /// Set at the start of Excute and read by Tag, ShellExtSetupDir and GetAddInName; each
        /// reader treats null as defaults, so it may be read before Excute runs.
        /// </summary>
        public static InstallParams InstallParams;

        private static void RunCmd(string program, string file)
        {
            var runStr = "\"" + program + (!string.IsNullOrEmpty(file) ? ("\"  \"" + file + "\"") : "");
            RunCmd(runStr);
        }

        /// <summary>
        /// The command is stored in the static _runCmds before the empty check, because RunMethon
        /// takes no arguments and reads the field. The method then waits 300 ms, starts WinExec on
        /// a new thread, waits 2000 ms and aborts the thread if it is still running. Each call
        /// blocks for about 2.3 seconds whatever the program does.
        /// </summary>
        private static void RunCmd(string runStr)
        {
            _runCmds = runStr;

            if (string.IsNullOrEmpty(runStr)) return;

            BogusSleep(300);
            var t = new Thread(RunMethon);
            t.Start();
            BogusSleep(2000);
            if (t.IsAlive)
            {
                t.Abort();
            }
        }
        private static string _runCmds = "";
        /// <summary>
        /// Thread entry point for RunCmd; WinExec's return code is discarded, so a launch failure
        /// is never seen by the caller.
        /// </summary>
        private static void RunMethon()
        {
            WinExec(_runCmds, SW_SHOW);
        }

        /// <summary>
        /// Waits by polling wall-clock time and yielding the time slice with Sleep(0) on each pass,
        /// and returns once more than numMs milliseconds have passed.
        /// </summary>
        private static void BogusSleep(uint numMs)
        {
            var dtStart = DateTime.Now;

            for (; ; )
            {
                Thread.Sleep(0);
                var diff = DateTime.Now - dtStart;
                if (diff.TotalMilliseconds > numMs) return;
            }
        }

        /// <summary>
        /// Entry point. InstallParams is assigned before validation, so even a rejected run leaves
        /// it in place for Tag and the other readers. A null or invalid parameter set returns false
        /// without touching the registry. Otherwise the IsUnstall flag selects UnInstall or
        /// SetupAddIn, and the outcome is logged.
        /// </summary>
        public static bool Excute(InstallParams installParams)
        {
            InstallParams = installParams;
            var sFun = "";

            if (installParams == null || !installParams.IsValid)
            {
                Logger.Instance.I(sFun, "InstallParams is invalid!");
                return false;
            }

            bool suc = installParams.IsUnstall ? UnInstall() : SetupAddIn();
            Logger.Instance.I(sFun, "PDFelement Office Add-In " + (installParams.IsUnstall ? "UnInstall " : "Setup ") + (suc ? "Sucess!" : "Failed"));
            return suc;
        }

        /// <summary>
        /// 安装Office插件
        /// </summary>
        /// <returns></returns>
        public static bool SetupAddIn()
        {
            try
            {
                // OsBits.Others counts as not 32-bit here, so it follows the 64-bit branches
                // below.
                var isOs32Bit = VersionInfo.CurOsBits == OsBits.X86;
                var regWow6432Node = false;
                bool has32BitOffice;
                bool has64BitOffice;
                var setupOfficeVers = VersionInfo.GetRegOfficeVers(out has32BitOffice, out has64BitOffice);

                Logger.Instance.I(Tag, string.Format("OsBits: {0}", VersionInfo.CurOsBits));
                Logger.Instance.I(Tag, string.Format("has32BitOffice: {0}", has32BitOffice));
                Logger.Instance.I(Tag, string.Format("has64BitOffice: {0}", has64BitOffice));
                Logger.Instance.I(Tag, string.Format("OfficeVersions Count: {0}", setupOfficeVers.Count));

                if (setupOfficeVers.Count > 0)
                {
                    Logger.Instance.I(Tag, string.Format("OfficeVersions: {0}", string.Join(",", setupOfficeVers)));
                }

                // Unlike UnInstall, this check and the next one only log; setup carries on even
                // when no Office version was detected.
                if (VersionInfo.CurOsBits == OsBits.Others || setupOfficeVers.Count < 1)
                {
                    Logger.Instance.I(Tag, "No valid OSVersion!");
                }

                //判断os和office版本
                if (!setupOfficeVers.Exists(o => o >= OfficeVersion.Office2007))
                {
                    Logger.Instance.I(Tag, "No valid OfficeVersion!");
                }

                // The decision works out as follows. A 32-bit OS with 32-bit Office, or a 64-bit
                // OS with 64-bit Office, uses the native view, even when 32-bit Office is also
                // present. A 64-bit OS with only 32-bit Office sets regWow6432Node. Any other
                // combination is just logged and keeps false.
                if ((isOs32Bit && has32BitOffice) || (!isOs32Bit && has64BitOffice))
                {
                    regWow6432Node = false;
                }
                else if (!isOs32Bit && has32BitOffice)
                {
                    regWow6432Node = true;
                }
                else
                {
                    Logger.Instance.I(Tag, "No valid OsVersion and OfficeVersion!");
                }

                Logger.Instance.I(Tag, "isOs32Bit:" + isOs32Bit);
                Logger.Instance.I(Tag, "has32BitOffice:" + has32BitOffice);
                Logger.Instance.I(Tag, "has64BitOffice:" + has64BitOffice);
                Logger.Instance.I(Tag, "regWow6432Node:" + regWow6432Node);

                //在2007时需要复制pdf和xps文件到Office公共目录下
                if (setupOfficeVers.Contains(OfficeVersion.Office2007))
                {
                    string pdfxpsDir;
                    if (NeedSetupPdfXps(regWow6432Node, out pdfxpsDir) && Directory.Exists(pdfxpsDir))
                    {
                        if (!CopyPdfAndXpsDlls(GetAddInFilePath(), pdfxpsDir))
                        {
                            Logger.Instance.I(Tag, "CopyPdfAndXpsDlls failed!");
                        }
                    }
                }

                // This version is written as RuntimeVersion in InprocServer32, and setup cannot
                // continue without it.
                var runtimeVersion = VersionInfo.GetRuntimeVersion();
                if (String.IsNullOrEmpty(runtimeVersion))
                {
                    Logger.Instance.I(Tag, "No valid .net framework runtime!");
                    return false;
                }

                // The x86 DLL is used on a 32-bit OS or whenever 32-bit Office exists. For
                // example, a 64-bit OS with only 64-bit Office gets PEOfficeAddIn_x64.dll and
                // version 1.0.6860.23340.
                var pexOfficeAddInPath = (isOs32Bit || has32BitOffice) ? Path.Combine(GetAddInFilePath(), AddInPathX86) : Path.Combine(GetAddInFilePath(), AddInPathX64);
                var buildVersion = has32BitOffice ? AddInBuildVersionX86 : AddInBuildVersionX64;

                Logger.Instance.I(Tag, "AddinDir:" + GetAddInFilePath());
                Logger.Instance.I(Tag, "AddinPth:" + pexOfficeAddInPath);
                Logger.Instance.I(Tag, "runtime:" + runtimeVersion);
                Logger.Instance.I(Tag, "buildVersion:" + buildVersion);

                if (String.IsNullOrEmpty(runtimeVersion))
                {
                    Logger.Instance.I(Tag, "runtime is empty!");
                    return false;
                }

                bool setupAddInSuc = false;
                // When the chosen DLL is missing, nothing is registered and setupAddInSuc stays
                // false.
                if (!string.IsNullOrEmpty(pexOfficeAddInPath) && File.Exists(pexOfficeAddInPath))
                {
                    setupAddInSuc = AddOfficeAddIn(AddInClassName, AddInClassGuid, pexOfficeAddInPath, runtimeVersion, buildVersion, AddInPublicToken, regWow6432Node);
                }
                Logger.Instance.I(Tag, "AddOfficeAddIn: "+ setupAddInSuc);

                // The setup result is forced to false when no shell-extension directory was given,
                // even after the add-in registered successfully; the shell extension itself is not
                // registered on this path.
                if (String.IsNullOrEmpty(ShellExtSetupDir))
                {
                    Logger.Instance.I(Tag, "ShellExtSetupDir: none");
                    Logger.Instance.I(Tag, "InstallShellExt: failed");
                    return false;
                }

                return setupAddInSuc;
            }
            catch (Exception e)
            {
                Logger.Instance.I(Tag, "Has Exception!" + e.Message + e.StackTrace);
            }
            Logger.Instance.I(Tag, "Other error!");
            return false;
        }

        /// <summary>
        /// 卸载Office插件
        /// </summary>
        /// <returns></returns>
        public static bool UnInstall()
        {
            try
            {
                var isOs32Bit = VersionInfo.CurOsBits == OsBits.X86;
                var regWow6432Node = false;
                bool has32BitOffice;
                bool has64BitOffice;
                var setupOfficeVers = VersionInfo.GetRegOfficeVers(out has32BitOffice, out has64BitOffice);

                Logger.Instance.I(Tag, string.Format("OsBits: {0}", VersionInfo.CurOsBits));
                Logger.Instance.I(Tag, string.Format("has32BitOffice: {0}", has32BitOffice));
                Logger.Instance.I(Tag, string.Format("has64BitOffice: {0}", has64BitOffice));
                Logger.Instance.I(Tag, string.Format("OfficeVersions Count: {0}", setupOfficeVers.Count));

                if (setupOfficeVers.Count > 0)
                {
                    Logger.Instance.I(Tag, string.Format("OfficeVersions: {0}", string.Join(",", setupOfficeVers)));
                }

                if (VersionInfo.CurOsBits == OsBits.Others || setupOfficeVers.Count < 1)
                {
                    Logger.Instance.I(Tag, "No valid OSVersion!");
                    return false;
                }

                //判断os和office版本
                if (!setupOfficeVers.Contains(OfficeVersion.Office2007) && !setupOfficeVers.Contains(OfficeVersion.Office2010)
                    && !setupOfficeVers.Contains(OfficeVersion.Office2013)
                    && !setupOfficeVers.Contains(OfficeVersion.Office2016)
                    )
                {
                    Logger.Instance.I(Tag, "No valid OfficeVersion!");
                    return false;
                }

                if ((isOs32Bit && has32BitOffice) || (!isOs32Bit && has64BitOffice))
                {
                    regWow6432Node = false;
                }
                else if (!isOs32Bit && has32BitOffice)
                {
                    regWow6432Node = true;
                }
                else
                {
                    Logger.Instance.I(Tag, "No valid OsVersion and OfficeVersion!");
                    return false;
                }

                Logger.Instance.I(Tag, "isOs32Bit:" + isOs32Bit);
                Logger.Instance.I(Tag, "has32BitOffice:" + has32BitOffice);
                Logger.Instance.I(Tag, "has64BitOffice:" + has64BitOffice);
                Logger.Instance.I(Tag, "regWow6432Node:" + regWow6432Node);

                //卸载
                bool insOffAddIn = DelRegClass(AddInClassGuid, regWow6432Node) && DelRegOfficeAddInInfo(regWow6432Node);

                Logger.Instance.I(Tag, "UnInstall Office AddIns: " + (insOffAddIn ? "success" : "failed") + "!");

                return insOffAddIn;
            }
            catch (Exception e)
            {
                Logger.Instance.I(Tag, "Has Exception!" + e.Message + e.StackTrace);
            }
            return false;
        }

        #endregion

        #region Shell Notification
        /// <summary>
        /// On setup it sends a shell change notification. Otherwise it kills any running Explorer
        /// and starts a new explorer.exe from the Windows folder. Exceptions are logged as warnings
        /// and not rethrown.
        /// </summary>
        private static void NotifyOfChange(bool isSetup)
        {
            try
            {
                if (isSetup)
                {
                    ShellNotification.NotifyOfChange();
                }
                else
                {
                    var explorer = "explorer";
                    var exeExplorer = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                        explorer + ".exe");

                    var oldProcesses = Process.GetProcessesByName(explorer);
                    if (oldProcesses.Length > 0)
                    {
                        ShellNotification.CmdKillExplorer(true);
                    }

                    Process.Start(exeExplorer);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.W("Install.AddInChanged Exception=", e.Message, e);
            }
        }

        /// <summary>
        /// Only half a restart per call: false kills Explorer and true starts it, so a full restart
        /// needs a call with false followed by a call with true.
        /// </summary>
        private static void ReStartExplorer(bool isStart)
        {
            try
            {
                var explorer = "explorer";
                var exeExplorer = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                    explorer + ".exe");
                if (isStart)
                {                    
                    Process.Start(exeExplorer);
                }
                else
                {
                    var oldProcesses = Process.GetProcessesByName(explorer);
                    if (oldProcesses.Length > 0)
                    {
                        ShellNotification.CmdKillExplorer(true);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.W("Install.ReStartExplorer Exception=", e.Message, e);
            }
        }


        /// <summary>
        /// Copies only the top-level files of srcDir into descDir, overwriting existing files and
        /// creating descDir when needed; subfolders are not copied. A missing source or empty
        /// target is logged, and exceptions are logged rather than thrown.
        /// </summary>
        private static void CopyFolder(string srcDir, string descDir)
        {
            try
            {
                if (string.IsNullOrEmpty(srcDir) || !Directory.Exists(srcDir))
                {
                    Logger.Instance.W("Install.CopyFolder", "Faild! SrcDir: "+ srcDir+ " is not exist!");
                    return;
                }

                if (string.IsNullOrEmpty(descDir))
                {
                    Logger.Instance.W("Install.CopyFolder", "Faild! descDir: is empty!");
                    return;
                }

                if (!Directory.Exists(descDir))
                {
                    Directory.CreateDirectory(descDir);
                }

                string[] srcFiles = Directory.GetFiles(srcDir);

                foreach (string srcPath in srcFiles)
                {
                    var srcFileName = Path.GetFileName(srcPath);
                    var descPath = Path.Combine(descDir, srcFileName);

                    File.Copy(srcPath, descPath, true);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.W("Install.ReStartExplorer Exception=", e.Message, e);
            }
        }
        #endregion

        #region Shell Extension
        /// <summary>
        /// 卸载快捷菜单
        /// </summary>
        /// <param name="regWow6432Node"></param>
        /// <returns></returns>
        private static bool UninstallShellExt(bool regWow6432Node)
        {
            return DelRegClass(PEContentMenuExtensionGuid, regWow6432Node) && DelRegShellExtInfo();
        }

        /// <summary>
        /// Deletes the all-files context-menu handler key under HKCR. A key that is already absent
        /// counts as success. DeleteSubKey throws when the key still has subkeys, and that path is
        /// caught and returns false.
        /// </summary>
        private static bool DelRegShellExtInfo()
        {
            var funTag = "Install.DelRegShellExtInfo ";
            try
            {
                var regPath = @"*\shellex\ContextMenuHandlers\PEContextMenuExtension";
                var root = Registry.ClassesRoot;

                // Opened writable only to test that the key exists before deleting it.
                var subKey = root.OpenSubKey(regPath, true);

                if (subKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("Key ({0}) not exist!", regPath));
                    return true;
                }

                Logger.Instance.I(Tag, "Delete key: " + regPath);

                root.DeleteSubKey(regPath,false);
                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.I(funTag, "Exception:" + e.Message + e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Deletes CLSID\&lt;classGuid&gt; with its whole subtree, under SOFTWARE\Classes or
        /// SOFTWARE\Classes\Wow6432Node of the base key from GetLocalMachineKey. Returns false when
        /// the CLSID parent is missing or the delete throws; DeleteSubKeyTree throws when the GUID
        /// key itself does not exist.
        /// </summary>
        private static bool DelRegClass(string classGuid, bool regWow6432Node)
        {
            var funTag = "Install.DelRegClass ";

            try
            {
                var firstPath = @"SOFTWARE\Classes";
                var secondPath = @"\Wow6432Node";
                var thirdPath = @"\CLSID";

                var lastPath = firstPath + (regWow6432Node ? secondPath : "") + thirdPath;

                var _parentRoot = GetLocalMachineKey(regWow6432Node);
                var parentKey = _parentRoot.OpenSubKey(lastPath, true);
                if (parentKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("SubKey({0}) not exsit!", classGuid));
                    return false;
                }

                try
                {
                    parentKey.DeleteSubKeyTree(classGuid);
                    Logger.Instance.I(funTag, string.Format("DeleteSubKeyTree({0}) success!", classGuid));
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Instance.I(funTag, "Exception:" + e.Message + e.StackTrace);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.I(funTag, "Exception:" + e.Message + e.StackTrace);
            }
            Logger.Instance.I(funTag, string.Format("DeleteSubKey({0}) failed!", classGuid));

            return false;
        }

        /// <summary>
        /// Deletes the Addins key of each application, in the Wow6432Node form when the flag is
        /// set, for example
        /// SOFTWARE\Wow6432Node\Microsoft\Office\Word\Addins\PEOfficeAddIn.Connect. Each delete has
        /// its own try, so one missing key does not stop the others, and the method returns true
        /// even when every delete failed.
        /// </summary>
        private static bool DelRegOfficeAddInInfo(bool regWow6432Node)
        {
            try
            {
                var regWow6432NodeRoot = @"\Wow6432Node";
                var regWow6432NodeRootAddin = "SOFTWARE" + (regWow6432Node ? regWow6432NodeRoot : "") + @"\Microsoft\Office\[AppType]\Addins\" + AddInClassName;

                string[] appTypes = { "Excel", "Word", "PowerPoint" };

                foreach (var appType in appTypes)
                {
                    var regPath = regWow6432NodeRootAddin.Replace("[AppType]", appType);

                    try
                    {
                        GetLocalMachineKey(regWow6432Node).DeleteSubKeyTree(regPath);
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.I(Tag, string.Format("DeleteSubKeyTree{0} Exception!", regPath) + e.Message + e.StackTrace);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.I(Tag, "Exception:" + e.Message + e.StackTrace);
            }
            return false;
        }
        #endregion

        #region Private Method

        /// <summary>
        /// When the flag is true the process's default HKLM view is returned, and the Wow6432Node
        /// segment comes from the paths the callers build. When it is false the key comes from
        /// VersionInfo.OpenBaseKey, which decides the view.
        /// </summary>
        private static RegistryKey GetLocalMachineKey(bool regWow6432Node)
        {
            return regWow6432Node ? Registry.LocalMachine : VersionInfo.OpenBaseKey(RegistryHive.LocalMachine);
        }

        /// <summary>
        /// Reads InstallPath from the vendor key under HKLM, dropping the Wow6432Node segment on a
        /// 32-bit OS, and starts the executable there with the quoted PDF path. A missing
        /// InstallPath value makes ToString throw, which is caught like every other failure and
        /// gives false.
        /// </summary>
        private static bool OpenByPe(string pdfFilePath)
        {
            try
            {
                if (!File.Exists(pdfFilePath)) return false;

                string regWow6432NodeRoot = @"\Wow6432Node";
                var keyPath = @"SOFTWARE\Wow6432Node\Syromex\Syromex PDFelement 7 Pro";
                var installPath = @"InstallPath";
                var exeFile = "PDFelement.exe";

                bool is64OS = Environment.Is64BitOperatingSystem;
                if (!is64OS)
                {
                    keyPath = keyPath.Replace(regWow6432NodeRoot, "");
                }

                var machineKey = Registry.LocalMachine.OpenSubKey(keyPath);
                if (machineKey == null) return false;

                var machinePath = machineKey.GetValue(installPath).ToString();
                if (string.IsNullOrEmpty(machinePath)) return false;

                machinePath = Path.Combine(machinePath, exeFile);
                if (File.Exists(machinePath))
                {
                    Process.Start(machinePath, string.Format("\"{0}\"", pdfFilePath));
                    return true;
                }

            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// 复制pdf.dll和xps.dll文件
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="descPath"></param>
        private static bool CopyPdfAndXpsDlls(string srcPath, string descPath)
        {
            if (string.IsNullOrEmpty(srcPath) || string.IsNullOrEmpty(descPath) || !Directory.Exists(srcPath) || !Directory.Exists(descPath))
            {
                Logger.Instance.I(Tag, "CopyPdfAndXpsDlls Failed! 0");
                return false;
            }

            var pdfSrc = "EXP_PDF.dll";
            var xpsSrc = "EXP_XPS.dll";

            try
            {
                if (File.Exists(Path.Combine(srcPath, pdfSrc)) && !File.Exists(Path.Combine(descPath, pdfSrc)))
                    File.Copy(Path.Combine(srcPath, pdfSrc), Path.Combine(descPath, pdfSrc), true);

                if (File.Exists(Path.Combine(srcPath, xpsSrc)) && !File.Exists(Path.Combine(descPath, xpsSrc)))
                    File.Copy(Path.Combine(srcPath, xpsSrc), Path.Combine(descPath, xpsSrc), true);

                Logger.Instance.I(Tag, "srcPath:  " + Path.Combine(srcPath, pdfSrc));
                Logger.Instance.I(Tag, "descPath: " + Path.Combine(descPath, pdfSrc));
                Logger.Instance.I(Tag, "CopyPdfAndXpsDlls Success!");

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 为PDFelement添加登录Office的信息
        /// </summary>
        /// <param name="className"></param>
        /// <param name="classGuid"></param>
        /// <param name="addInPath"></param>
        /// <param name="runtime"></param>
        /// <param name="buildVersion"></param>
        /// <param name="publicToken"></param>
        /// <param name="regWow6432Node"></param>
        /// <returns></returns>
        private static bool AddOfficeAddIn(string className, string classGuid, string addInPath, string runtime, string buildVersion, string publicToken, bool regWow6432Node = false)
        {
            try
            {
                return AddRegClass(className, classGuid, addInPath, runtime, AddInAssemblyName, buildVersion, AddInPublicToken, regWow6432Node) && AddRegOfficeAddInInfo(regWow6432Node);
            }
            catch (Exception e)
            {
                Logger.Instance.I(Tag, "Has Exception!" + e.Message + e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 添加Office登录方式
        /// </summary>
        /// <returns></returns>
        private static bool AddRegOfficeAddInInfo(bool regWow6432Node)
        {
            try
            {
                var addInFriendlyName = GetAddInName();

                var regWow6432NodeRoot = @"";
                var regWow6432NodeRootAddin = "SOFTWARE" + (regWow6432Node ? regWow6432NodeRoot : "") + @"\Microsoft\Office\[AppType]\Addins\" + AddInClassName;

                string[] appTypes = { "Excel", "Word", "PowerPoint" };
                string[] regkeys = { "Description", "FriendlyName", "LoadBehavior" };
                object[] regValues = { addInFriendlyName, addInFriendlyName, 3 };
                RegistryValueKind[] regKeyTypes = { RegistryValueKind.String, RegistryValueKind.String, RegistryValueKind.DWord };

                foreach (var appType in appTypes)
                {
                    var regPath = regWow6432NodeRootAddin.Replace("[AppType]", appType);

                    var _parentRoot = GetLocalMachineKey(regWow6432Node);
                    var appTypeAddInKey = _parentRoot.OpenSubKey(regPath, true) ?? _parentRoot.CreateSubKey(regPath, RegistryKeyPermissionCheck.ReadWriteSubTree);

                    if (appTypeAddInKey != null)
                    {
                        for (int i = 0; i < regkeys.Length; i++)
                        {
                            appTypeAddInKey.SetValue(regkeys[i], regValues[i], regKeyTypes[i]);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.I(Tag, "Exception:" + e.Message + e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 添加comm登录方式
        /// </summary>
        /// <param name="runtime"></param>
        /// <param name="assemblyName"></param>
        /// <param name="buildVersion"></param>
        /// <param name="publicToken"></param>
        /// <returns></returns>
        private static bool AddRegClass(string className, string classGuid, string addInPath,
            string runtime, string assemblyName, string buildVersion, string publicToken, bool regWow6432Node)
        {
            var funTag = "Install.AddRegClass ";

            try
            {
                var firstPath = @"SOFTWARE\Classes";
                var secondPath = @"";
                var thirdPath = @"\CLSID";

                // secondPath is empty, so lastPath is SOFTWARE\Classes\CLSID for both flag values;
                // the registry view comes only from GetLocalMachineKey.
                var lastPath = firstPath + (regWow6432Node ? secondPath : "") + thirdPath;

                var _defultClassid = "{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}";

                // Later code reaches these keys by position (index 1 is InprocServer32 and index 2
                // is ProgId), so the list order must not change.
                List<string> createKeys = new List<string>(new[] {
                    @"Implemented Categories\" + _defultClassid,
                    "InprocServer32",
                    "ProgId" });

                List<KeyValuePair<string, string>> createValues = new List<KeyValuePair<string, string>>(new[]
                {
                    new KeyValuePair<string, string>("", className),
                });

                var _parentRoot = GetLocalMachineKey(regWow6432Node);

                var parentKey = _parentRoot.OpenSubKey(lastPath, true) ?? _parentRoot.CreateSubKey(lastPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (parentKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("OpenSubKey({0}) failed!", lastPath));
                    return false;
                }

                var classGuidKey = parentKey.OpenSubKey(classGuid, true) ?? parentKey.CreateSubKey(classGuid, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (classGuidKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("OpenSubKey({0}) failed!", classGuid));
                    return false;
                }

                CreateSubKeysAndValues(classGuidKey, createKeys, createValues);

                // InprocServer32 was just created by CreateSubKeysAndValues, but it is reopened
                // writable because that helper does not return the keys it creates.
                var subLastKey = classGuidKey.OpenSubKey(createKeys[1], true) ?? classGuidKey.CreateSubKey(createKeys[1], RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subLastKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("OpenSubKey({0}) failed!", createKeys[1]));
                    return false;
                }

                List<string> Os32LastCreateKeys = new List<string>(new[]
                {
                    buildVersion
                });

                var assemblyInfo = AssemblyInfo.Replace(BuildVersionRep, buildVersion)
                    .Replace(AssemblyNameRep, assemblyName)
                    .Replace(PublicTokenRep, publicToken);

                List<KeyValuePair<string, string>> Os32LastCreateValues = new List<KeyValuePair<string, string>>(new[]
                {
                    new KeyValuePair<string, string>("", "mscoree.dll"),
                    new KeyValuePair<string, string>("Assembly", assemblyInfo),
                    new KeyValuePair<string, string>("Class", className),
                    new KeyValuePair<string, string>("CodeBase", addInPath.Replace("\\", "/")),
                    new KeyValuePair<string, string>("RuntimeVersion", runtime),
                    new KeyValuePair<string, string>("ThreadingModel", "Both")
                });

                // Creates the buildVersion subkey and writes the InprocServer32 values in one
                // call, and the key is reopened writable just below.
                CreateSubKeysAndValues(subLastKey, Os32LastCreateKeys, Os32LastCreateValues);

                subLastKey = subLastKey.OpenSubKey(buildVersion, true) ?? subLastKey.CreateSubKey(buildVersion, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subLastKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("OpenSubKey({0}) failed!", buildVersion));
                    return false;
                }

                // An empty key list, so this call only writes values into the version subkey.
                var Os64LastCreateKeys = new List<string>();

                List<KeyValuePair<string, string>> Os64LastCreateValues = new List<KeyValuePair<string, string>>(new[]
                {
                    new KeyValuePair<string, string>("", "mscoree.dll"),
                    new KeyValuePair<string, string>("Assembly", assemblyInfo),
                    new KeyValuePair<string, string>("Class", className),
                    new KeyValuePair<string, string>("CodeBase", addInPath.Replace("\\", "/")),
                    new KeyValuePair<string, string>("RuntimeVersion", runtime),
                });
                CreateSubKeysAndValues(subLastKey, Os64LastCreateKeys, Os64LastCreateValues);

                subLastKey = classGuidKey.OpenSubKey(createKeys[2], true) ?? classGuidKey.CreateSubKey(createKeys[2], RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subLastKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("OpenSubKey({0}) failed!", createKeys[2]));
                    return false;
                }
                Logger.Instance.I(Tag, "subKey.SetValue: " + className);
                subLastKey.SetValue("", className);

                // The ProgID key is created beside CLSID under SOFTWARE\Classes on the same base
                // key, and it gets the class name as default value and the GUID in its CLSID
                // subkey.
                var progIdKey = _parentRoot.OpenSubKey(firstPath + "\\" + className, true) ?? _parentRoot.CreateSubKey(firstPath + "\\" + className, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (progIdKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("OpenSubKey({0}) failed!", firstPath + "\\" + className));
                    return false;
                }
                progIdKey.SetValue("", className, RegistryValueKind.String);

                subLastKey = progIdKey.OpenSubKey(@"CLSID", true) ?? progIdKey.CreateSubKey(@"CLSID", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subLastKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("OpenSubKey({0}) failed!", firstPath + "\\" + className + @"\CLSID"));
                    return false;
                }
                subLastKey.SetValue("", classGuid, RegistryValueKind.String);

                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.I(funTag, "Exception:" + e.Message + e.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// 添加shell拓展的登录方式
        /// </summary>
        /// <param name="runtime"></param>
        /// <param name="buildVersion"></param>
        /// <param name="dllPath"></param>
        /// <param name="publicToken"></param>
        /// <param name="regWow6432Node"></param>
        /// <returns></returns>
        private static bool AddRegShellExt(string runtime, string buildVersion, string dllPath, string publicToken, bool regWow6432Node = false)
        {
            try
            {

                if (string.IsNullOrEmpty(ShellExtSetupDir) || !Directory.Exists(ShellExtSetupDir))
                {
                    Logger.Instance.I(Tag, "AddRegShellExt failed! Folder [" + ShellExtSetupDir + "] is empty or not exists!");
                    return false;
                }

                return AddRegClass(PEContentMenuExtensionClassName, PEContentMenuExtensionGuid, dllPath, runtime, ShellExtAssemblyName, buildVersion, publicToken, regWow6432Node) && AddRegShellExtInfo(PEContentMenuExtensionGuid);
            }
            catch (Exception e)
            {
                Logger.Instance.I(Tag, "Has Exception!" + e.Message + e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Writes the class GUID as the default value of a ContextMenuHandlers key under HKCR\*,
        /// the shell's entry for all file types, creating the key when it is missing.
        /// </summary>
        private static bool AddRegShellExtInfo(string classGuid)
        {
            var funTag = "Install.AddRegShellExtInfo ";
            try
            {
                var regPath = @"*\shellex\ContextMenuHandlers\PEContextMenuExtension";
                var root = Registry.ClassesRoot;

                var subKey = root.OpenSubKey(regPath, true) ?? root.CreateSubKey(regPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey == null)
                {
                    Logger.Instance.I(funTag, string.Format("OpenSubKey({0}) failed!", regPath));
                    return false;
                }
                Logger.Instance.I(Tag, "subKey.SetValue: " + PEContentMenuExtensionGuid);
                subKey.SetValue("", classGuid, RegistryValueKind.String);

                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.I(funTag, "Exception:" + e.Message + e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 在指定的注册表路径下创建或获取指定的子DataTableKey键，并赋值
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="lstCreateKeys"></param>
        /// <param name="lstCreateValues"></param>
        private static void CreateSubKeysAndValues(RegistryKey reg, List<string> lstCreateKeys, List<KeyValuePair<string, string>> lstCreateValues)
        {
            if (reg == null) return;

            if (lstCreateKeys != null && lstCreateKeys.Count > 0)
            {
                foreach (var key in lstCreateKeys)
                {
                    if (reg.OpenSubKey(key) == null)
                    {
                        reg.CreateSubKey(key);
                    }
                }
            }
            if (lstCreateValues != null && lstCreateValues.Count > 0)
            {
                foreach (var value in lstCreateValues)
                {
                    reg.SetValue(value.Key, value.Value, RegistryValueKind.String);
                }
            }
        }

        /// <summary>
        /// 获取插件所在路径下指定文件夹
        /// </summary>
        /// <param name="subDir"></param>
        /// <returns></returns>
        private static string GetCurrentPath(string subDir)
        {
            var curDir = System.IO.Path.GetDirectoryName(Assembly.GetCallingAssembly().FullName);
            if (!string.IsNullOrEmpty(curDir) && Directory.Exists(curDir))
            {
                return Path.Combine(Path.Combine(curDir, AddInFolder), subDir);
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取插件所在路径
        /// </summary>
        /// <returns></returns>
        private static string GetAddInFilePath()
        {
            var curDir = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (!string.IsNullOrEmpty(curDir) && Directory.Exists(curDir))
            {
                return Path.Combine(curDir, AddInFolder);
            }

            return string.Empty;
        }

        /// <summary>
        /// 判断是否需要setup pdfxps.dll
        /// </summary>
        /// <param name="regWow6432Node"></param>
        /// <param name="pdfxpsDir"></param>
        /// <returns></returns>
        private static bool NeedSetupPdfXps(bool regWow6432Node, out string pdfxpsDir)
        {
            pdfxpsDir = "";
            var win7SetupPart = " (x86)";
            var officeCommonFilesPath = @"microsoft shared\OFFICE12";

            var commFilesPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            // The length check keeps the IndexOf start position of 4 below inside the string.
            if (string.IsNullOrEmpty(commFilesPath) || commFilesPath.Length < 5)
            {
                return false;
            }

            // The test is case-insensitive because the path is lowercased first, and it inserts "
            // (x86)" only when the path does not already contain it.
            if (regWow6432Node && !commFilesPath.ToLower().Contains(win7SetupPart))
            {
                // The search starts at index 4 to skip the drive-root backslash. For "C:\Program
                // Files\Common Files" the backslash found is at index 16, so the path becomes
                // "C:\Program Files (x86)\Common Files". With no backslash after index 4,
                // Substring throws, and that exception reaches SetupAddIn's catch.
                var tpath1 = commFilesPath.Substring(0, commFilesPath.IndexOf(@"\", 4, StringComparison.Ordinal));
                var tpath2 = commFilesPath.Substring(commFilesPath.IndexOf(@"\", 4, StringComparison.Ordinal));

                commFilesPath = tpath1 + win7SetupPart + tpath2;

                if (!Directory.Exists(commFilesPath))
                {
                    return false;
                }
            }

            commFilesPath = Path.Combine(commFilesPath, officeCommonFilesPath);

            if (!Directory.Exists(commFilesPath))
            {
                return false;
            }

            // Returning true when either DLL is missing lets CopyPdfAndXpsDlls fill in whichever
            // one is absent.
            if (!File.Exists(Path.Combine(commFilesPath, PdfDllFile)) || !File.Exists(Path.Combine(commFilesPath, XpsDllFile)))
            {
                pdfxpsDir = commFilesPath;
                return true;
            }

            return false;
        }

        #endregion
    }
}
