/*
 * Registers and removes a .NET add-in as an in-process COM class under HKEY_LOCAL_MACHINE, clears
 * its entries from the current user's shell extension cache, and supplies the file, process and
 * hashing helpers an installer needs. AddRegClass builds the CLSID and ProgID keys through
 * GetLocalMachineKey and CreateSubKeysAndValues, and DelRegClass removes the CLSID tree again. The
 * process helpers find programs by file name without extension, then kill or launch them by typing
 * one command into cmd through CmdRestartProcess. The static setup directory is shared by every
 * instance, and UpdateAddinsSetupDir may move it to a numbered sibling folder. Most methods log
 * failures and return false or an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Windows.Forms;
using PEAddInDeployment.Install.Installer.Interface;
using System.Reflection;

namespace PEAddInDeployment.Install.Installer
{
    class InstallHelper
    {
        /// <summary>
        /// Set once from InstallSettings. UpdateAddinsSetupDir may replace it, so later reads of
        /// PeAddinsSetupDir can return a suffixed path such as C:\Addins(1).
        /// </summary>
        private static string peAddinsSetupDir = InstallSettings.PeAddinsSetupDir;
        public static string PeAddinsSetupDir { get { return peAddinsSetupDir; } }
        ///<summary>
        /// 添加注册表
        ///</summary>
        ///<return>bool</return>
        public bool AddRegClass(IAddinParams addinParams)
        {
            // Writes the registration in two parts: the CLSID tree (class key, InprocServer32, its
            // version subkey and ProgId), then the ProgID key that points back to the CLSID.
            // Existing keys are reopened for writing rather than recreated, so a second run
            // overwrites values in place. Any step that fails returns false and leaves the keys
            // written before it in place.
            string methodName = "InstallHelper.AddRegClass ";
            try
            {
                if (addinParams == null)
                {
                    Logger.Instance.I(methodName, "AddRegClass failed! addinParams is null!");
                    return false;
                }
                string m_sRuntime = OsParams.DoNetRuntime;
                string progID = addinParams.ClassName;
                string m_sClsid = addinParams.ClassGuid;
                string m_sVersion = addinParams.BuildVersion;
                string m_sCodeDll = Path.Combine(addinParams.AddInSetupDir, addinParams.AddInDllFile);
                bool sRegWow6432node = addinParams.RegWow6432Node;
                string assmblyInfo = addinParams.AssmblyInfo;
                string sClassKey = @"SOFTWARE\Classes";
                string sWow6432Key = @"\Wow6432Node";
                string sCLSID = @"\CLSID";
                // Category GUID that is written as an empty subkey under Implemented Categories.
                // CreateSubKey accepts the backslash and creates both levels.
                string sImpid0 = "{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}";
                // Subkeys created under CLSID\{ClassGuid}. Their order matters, because index 1
                // (InprocServer32) and index 2 (ProgId) are reopened by position further down.
                List<string> lstCreateKeys1 = new List<string>(new string[]
                    {
                        @"Implemented Categories\"+sImpid0,
                        "InprocServer32",
                        "ProgId"
                    });
                // An empty value name sets the key's default value, so CLSID\{ClassGuid} gets the
                // ProgID as its default.
                List<KeyValuePair<string, string>> lstCreateValues1 = new List<KeyValuePair<string, string>>(new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("",progID),
                });

                #region 添加CLSID注册
                // Example: with RegWow6432Node true this is SOFTWARE\Classes\Wow6432Node\CLSID,
                // otherwise SOFTWARE\Classes\CLSID. The same flag also picks the base key on the
                // next line, so the path and the base key must change together.
                string regPath0 = sClassKey + (sRegWow6432node ? sWow6432Key : "") + sCLSID;
                RegistryKey regLocalMachine = GetLocalMachineKey(sRegWow6432node);
                // Opens the key for writing first and creates it only when it is missing, so an
                // existing CLSID container is reused.
                RegistryKey subKey = regLocalMachine.OpenSubKey(regPath0, true) ?? regLocalMachine.CreateSubKey(regPath0, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey == null)
                {
                    Logger.Instance.I(methodName, string.Format("OpenSubKey({0}) failed!", regPath0));
                    return false;
                }

                RegistryKey subKey1 = subKey.OpenSubKey(m_sClsid, true) ?? subKey.CreateSubKey(m_sClsid, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey1 == null)
                {
                    Logger.Instance.I(methodName, string.Format("OpenSubKey({0}) failed!", m_sClsid));
                    return false;
                }
                // Creates the three subkeys and sets the default value on the class key itself.
                // This helper never writes values into the subkeys it creates.
                if (!CreateSubKeysAndValues(subKey1, lstCreateKeys1, lstCreateValues1))
                {
                    return false;
                }

                RegistryKey subKey2 = subKey1.OpenSubKey(lstCreateKeys1[1], true) ?? subKey1.CreateSubKey(lstCreateKeys1[1], RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey2 == null)
                {
                    Logger.Instance.I(methodName, string.Format("OpenSubKey({0}) failed!", lstCreateKeys1[1]));
                    return false;
                }

                // The version subkey under InprocServer32 is created here, and its values are
                // written further down.
                List<string> lstCreateKeys2 = new List<string>(new string[]
                    {
                        m_sVersion
                    });
                List<KeyValuePair<string, string>> lstCreateValues2 = new List<KeyValuePair<string, string>>(new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("","mscoree.dll"),
                    new KeyValuePair<string, string>("ThreadingModel","Both"),
                    new KeyValuePair<string, string>("Class",progID),
                    new KeyValuePair<string, string>("Assembly",assmblyInfo),
                    new KeyValuePair<string, string>("RuntimeVersion",m_sRuntime),
                    new KeyValuePair<string, string>("CodeBase","File:///"+m_sCodeDll.Replace(@"\","/")),
                });
                if (!CreateSubKeysAndValues(subKey2, lstCreateKeys2, lstCreateValues2))
                {
                    return false;
                }

                // Reopens the version subkey created just above so the same values, without
                // ThreadingModel, can be written into it.
                subKey2 = subKey2.OpenSubKey(m_sVersion, true) ?? subKey2.CreateSubKey(m_sVersion, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey2 == null)
                {
                    Logger.Instance.I(methodName, string.Format("OpenSubKey({0}) failed!", m_sVersion));
                    return false;
                }
                // No subkeys are needed at this level. CreateSubKeysAndValues skips an empty list.
                List<string> lstCreateKeys3 = new List<string>();
                List<KeyValuePair<string, string>> lstCreateValues3 = new List<KeyValuePair<string, string>>(new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("","mscoree.dll"),
                    new KeyValuePair<string, string>("Class",progID),
                    new KeyValuePair<string, string>("Assembly",assmblyInfo),
                    new KeyValuePair<string, string>("RuntimeVersion",m_sRuntime),
                    new KeyValuePair<string, string>("CodeBase","File:///"+m_sCodeDll.Replace(@"\","/")),
                });
                if (!CreateSubKeysAndValues(subKey2, lstCreateKeys3, lstCreateValues3))
                {
                    return false;
                }
                
                // subKey2 is reused here for the ProgId subkey, which is reached from the class
                // key subKey1 and not from the version key.
                subKey2 = subKey1.OpenSubKey(lstCreateKeys1[2], true) ?? subKey1.CreateSubKey(lstCreateKeys1[2], RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey2 == null)
                {
                    Logger.Instance.I(methodName, string.Format("OpenSubKey({0}) failed!", lstCreateKeys1[2]));
                    return false;
                }
                Logger.Instance.I(methodName, "subKey.SetValue: " + progID);
                // The ProgId subkey's default value names the ProgID, which links the CLSID to its
                // name.
                subKey2.SetValue("", progID);

                #endregion

                #region 添加ProgID注册
                // The ProgID key never gets the Wow6432Node segment, even when the CLSID tree did,
                // but it is opened from the same base key.
                string regPath1 = sClassKey + @"\" + progID;
                RegistryKey subKey3 = regLocalMachine.OpenSubKey(regPath1, true) ?? regLocalMachine.CreateSubKey(regPath1, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey3 == null)
                {
                    Logger.Instance.I(methodName, string.Format("OpenSubKey({0}) failed!", regPath1));
                    return false;
                }
                subKey3.SetValue("", progID, RegistryValueKind.String);

                // The CLSID subkey under the ProgID maps the name back to the GUID, completing the
                // two-way link with the ProgId subkey written earlier.
                subKey2 = subKey3.OpenSubKey("CLSID", true) ?? subKey3.CreateSubKey("CLSID", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey2 == null)
                {
                    Logger.Instance.I(methodName, string.Format("OpenSubKey({0}) failed!", regPath1 + @"\CLSID"));
                    return false;
                }
                subKey2.SetValue("", m_sClsid, RegistryValueKind.String);

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Any registry exception ends here, for example missing write access to
                // HKEY_LOCAL_MACHINE. Keys written before the exception stay in place.
                Logger.Instance.I(methodName, "AddRegClass failed!");
                Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        ///<summary>
        /// 删除注册表
        ///</summary>
        ///<return>bool</return>
        public bool DelRegClass(IAddinParams addinParams, bool needLog=true)
        {
            // Removes the whole CLSID\{ClassGuid} tree under the same path AddRegClass uses. The
            // ProgID key under SOFTWARE\Classes is left untouched. With needLog false every log
            // line is silenced, which InstallFun relies on for its clean-up before a new
            // registration.
            string methodName = "Install.DelRegClass ";
            try
            {
                if (addinParams == null)
                {
                    if (needLog)
                    {
                        Logger.Instance.I(methodName, "DelRegClass failed! addinParams is null!");
                    }
                    return false;
                }
                string m_sClsid = addinParams.ClassGuid;
                bool sRegWow6432node = addinParams.RegWow6432Node;
                string sClassKey = @"SOFTWARE\Classes";
                string sWow6432Key = @"\Wow6432Node";
                string sCLSID = @"\CLSID";

                string regPath0 = sClassKey + (sRegWow6432node ? sWow6432Key : "")+sCLSID;
                // Opened writable because DeleteSubKeyTree needs write access to the parent. A
                // missing CLSID container returns false.
                RegistryKey subKey = GetLocalMachineKey(sRegWow6432node).OpenSubKey(regPath0, true);
                if (subKey == null)
                {
                    if (needLog)
                    {
                        Logger.Instance.I(methodName, string.Format("SubKey({0}) not exsit!", m_sClsid));
                    }
                    return false;
                }

                try
                {
                    // The false argument means a missing GUID key raises no exception, so true is
                    // returned whether or not the class was registered.
                    subKey.DeleteSubKeyTree(m_sClsid, false);
                    if (needLog)
                    {
                        Logger.Instance.I(methodName, string.Format("DeleteSubKeyTree({0}) success!", m_sClsid));
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    if (needLog)
                    {
                        Logger.Instance.I(methodName, "DeleteSubKeyTree failed!");
                        Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (needLog)
                {
                    Logger.Instance.I(methodName, "DeleteSubKeyTree failed!");
                    Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                }
                return false;
            }
        }
        ///<summary>
        /// 删除注册表
        ///</summary>
        ///<return>bool</return>
        public bool DelShellExtCache(IAddinParams addinParams, bool needLog = true)
        {
            // Deletes cached shell-extension entries for this class from HKEY_CURRENT_USER, so
            // only the current user's cache is touched. A missing Cached key returns false.
            string methodName = "Install.DelShellExtCache ";
            try
            {
                if (addinParams == null)
                {
                    if (needLog)
                    {
                        Logger.Instance.I(methodName, "DelShellExtCache failed! addinParams is null!");
                    }
                    return false;
                }
                string m_sClsid = addinParams.ClassGuid;
                string sRegPath = @"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Cached";

                // 清除RegistryHive.CurrentUser中的Dll缓存 
                RegistryKey subKey = Registry.CurrentUser.OpenSubKey(sRegPath,true);
                if (subKey == null)
                {
                    if (needLog)
                    {
                        Logger.Instance.I(methodName, string.Format("SubKey({0}) not exsit!", m_sClsid));
                    }
                    return false;
                }
                try
                {
                    // Matches value names that start with the GUID, ignoring case, so a name with
                    // any suffix after the GUID also matches. Zero matches still returns true.
                    List<string> valueNames = subKey.GetValueNames().ToList().FindAll(o => o.ToLower().StartsWith(m_sClsid.ToLower()));
                    foreach (string valueName in valueNames)
                    {
                        // With false, a value that has already vanished raises no exception.
                        subKey.DeleteValue(valueName, false);
                    }
                    if (needLog)
                    {
                        Logger.Instance.I(methodName, string.Format("DeleteValue({0}) success!", m_sClsid));
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    if (needLog)
                    {
                        Logger.Instance.I(methodName, "DeleteValue failed!");
                        Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (needLog)
                {
                    Logger.Instance.I(methodName, "DeleteSubKeyTree failed!");
                    Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                }
                return false;
            }
        }

        public RegistryKey GetLocalMachineKey(bool regWow6432Node)
        {
            // With the Wow6432Node flag the plain LocalMachine key is used, because the path
            // itself then carries \Wow6432Node. Otherwise the base key comes from
            // VersionInfo.OpenBaseKey.
            return regWow6432Node
          ? Registry.LocalMachine
          : VersionInfo.OpenBaseKey(RegistryHive.LocalMachine);
        }

        public bool CreateSubKeysAndValues(RegistryKey reg, List<string> lstCreateKeys, List<KeyValuePair<string, string>> lstCreateValues)
        {
            // Creates each missing subkey of reg and writes every pair as a string value on reg
            // itself. Null or empty lists are skipped and a null reg returns false. An exception
            // part-way leaves the earlier writes in place.
            string methodName = "InstallHelper.CreateSubKeysAndValues ";
            try
            {
                if (reg == null)
                {
                    return false;
                }
                if (lstCreateKeys != null && lstCreateKeys.Count > 0)
                {
                    foreach (string subKey in lstCreateKeys)
                    {
                        // Only missing subkeys are created, so an existing subkey keeps its
                        // contents.
                        if (reg.OpenSubKey(subKey) == null)
                        {
                            reg.CreateSubKey(subKey);
                        }
                    }
                }
                if (lstCreateValues != null && lstCreateValues.Count > 0)
                {
                    foreach (KeyValuePair<string, string> value in lstCreateValues)
                    {
                        reg.SetValue(value.Key, value.Value, RegistryValueKind.String);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "CreateSubKeysAndValues failed!");
                Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        public bool ExistProcess(List<string> processNames)
        {
            // Returns true if any running process matches any listed name. Names are compared
            // without extension and ignoring case, so Foo.EXE and foo.dll both match a process
            // named foo. Null or empty input, and any error while enumerating processes, return
            // false.
            string methodName = "InstallHelper.ExistProcess ";
            try
            {
                if (processNames ==null || processNames.Count==0)
                {
                    return false;
                }
                List<string> processNamesNoExt = processNames.Select(o => Path.GetFileNameWithoutExtension(o).ToLower()).ToList();
                List<Process> processes = new List<Process>(Process.GetProcesses());

                return processes.Exists(o => processNamesNoExt.Contains(o.ProcessName.ToLower()));
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        public bool KillProcess(List<string> processNames)
        {
            // Returns true at once when nothing matches, including for a null list. Otherwise each
            // name with running processes goes to KillProcess(string). The result of each kill is
            // not checked, so true is returned after the loop even if a taskkill did nothing.
            string methodName = "InstallHelper.KillProcess ";

            try
            {
                if (!ExistProcess(processNames))
                {
                    return true;
                }

                List<string> processNamesNoExt = processNames.Select(o => Path.GetFileNameWithoutExtension(o).ToLower()).ToList();
                foreach (string processNameNoExt in processNamesNoExt)
                {
                    Process[] processes = Process.GetProcessesByName(processNameNoExt);
                    if (processes.Length > 0)
                    {
                        KillProcess(processNameNoExt);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "KillProcess failed!");
                Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        public bool StartProcess(List<string> processPaths)
        {
            // Starts the paths in order and stops at the first failure. A null list throws inside
            // the try and returns false.
            string methodName = "InstallHelper.StartProcess ";

            try
            {
                foreach (string processPath in processPaths)
                {
                    if (!StartProcess(processPath))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "StartProcess failed!");
                Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        public bool ExistProcess(string processName)
        {
            // Strips both the directory and the extension, so C:\App\Foo.exe is looked up as Foo.
            // Null or empty input returns false.
            string methodName = "InstallHelper.ExistProcess ";
            try
            {
                if (string.IsNullOrEmpty(processName))
                {
                    return false;
                }
                string processNameNoExt = Path.GetFileNameWithoutExtension(processName);
                return Process.GetProcessesByName(processNameNoExt).Length > 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        public bool KillProcess(string processName)
        {
            // Runs taskkill through CmdRestartProcess only when a matching process exists. A
            // program that is not running counts as success.
            if (ExistProcess(processName))
            {
                string outInfo;
                return CmdRestartProcess(processName, false, out outInfo);
            }
            return true;
        }

        public bool StartProcess(string processPath)
        {
            // Launches the program until it is seen running, then waits and retries. There are up
            // to six launches in the loop, then a 3-second pause, one more launch if the program
            // is still missing, and a final launch if it is missing or was never launched here.
            // The result is that of the last CmdRestartProcess call, which reports whether cmd
            // ran, not whether the program is running.
            string outputInfo;
            int i = 0;
            Thread.Sleep(500);
            bool flag = false;
            int startCout = 0; 
            // i++ > 5 compares before incrementing, so the body can run for i = 0 to 5, six times
            // in all, each after a 500 ms pause.
            while (!ExistProcess(processPath) && !(i++ >5))
            {
                Thread.Sleep(500);
                flag = CmdRestartProcess(processPath, true, out outputInfo);
                startCout++; 
            }
            Stopwatch timer = new Stopwatch();
            timer.Start();
            // Busy loop for 3 seconds that keeps the caller's message queue pumping through
            // Application.DoEvents instead of blocking it.
            while (timer.ElapsedMilliseconds < 3000)
            {
                Application.DoEvents();
            }
            if (!ExistProcess(processPath))
            {
                flag = CmdRestartProcess(processPath, true, out outputInfo);
                startCout++;
            }
            Thread.Sleep(300);
            // startCout is 0 when the program was already running before the first check, so one
            // launch is still issued here. The same call also runs when the program is still
            // absent.
            if (startCout == 0 || ! ExistProcess(processPath))
            {
                flag = CmdRestartProcess(processPath, true, out outputInfo);
                startCout++;
            }
            return flag;
        }

        public static bool CmdRestartProcess(string processPath, bool isStart, out string outputInfo)
        {
            // Kills (isStart false) or launches (isStart true) a program by typing one command
            // into a hidden cmd. outputInfo is always empty on return.
            string methodName = "InstallHelper.CmdRestartProcess";
            outputInfo = "";
            try
            {
                // Null or empty input is rejected, and so is a path that ends in a separator,
                // because it has no file name.
                if (string.IsNullOrEmpty(processPath) || string.IsNullOrEmpty(Path.GetFileName(processPath)))
                {
                    return false;
                }
                // Both forms force the .exe extension. C:\App\Foo.dll gives the image name Foo.exe
                // for taskkill and the path C:\App\Foo.exe for starting.
                string processName = Path.GetFileNameWithoutExtension(processPath)+".exe";
                string exePath = Path.ChangeExtension(processPath,".exe");
                string cmdStr;
                if (!isStart)
                {
                    // /f forces termination, and /im selects every process with that image name.
                    cmdStr = @"taskkill /f /im """ + processName + @"""";
                }
                else
                {
                    // Quotes keep a path with spaces as one token.
                    cmdStr = @"""" + exePath + @"""";
                }
                
                Process pro = new Process();
                pro.StartInfo.FileName = @"cmd";
                pro.StartInfo.UseShellExecute = false;
                pro.StartInfo.RedirectStandardInput = true;     //重定向标准输入
                pro.StartInfo.RedirectStandardOutput = false;   //重定向标准输出
                pro.StartInfo.RedirectStandardError = true;     //重定向错误输出
                pro.StartInfo.CreateNoWindow = true;
                // cmd reads its command from the redirected stdin. The &exit appended below makes
                // cmd quit after running the command, so WaitForExit can return.
                pro.Start();

                //向cmd窗口发送输入信息
                pro.StandardInput.WriteLine(cmdStr + "&exit");

                pro.StandardInput.AutoFlush = true;

                pro.WaitForExit();
                pro.Close();
                // true only means that cmd ran. The exit code of taskkill or of the launched
                // program is not read.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "CmdRestartProcess failed!");
                Logger.Instance.I(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        ///<summary>
        /// copy dir
        ///</summary>
        ///<return>bool</return>
        public bool CopyFolder(string srcDir, string descDir, List<string> lstExceptFiles)
        {
            // Copies only the top-level files of srcDir into descDir, overwriting existing files,
            // and does not copy subdirectories. Names in lstExceptFiles are skipped, compared
            // case-insensitively. A single failed copy makes the result false, but the remaining
            // files are still tried.
            string methodName = "InstallHelper.CopyFolder";
            try
            {
                if (string.IsNullOrEmpty(srcDir) || !Directory.Exists(srcDir))
                {
                    Logger.Instance.W(methodName, "Faild! SrcDir: " + srcDir + " is not exist!");
                    return false;
                }
                if (string.IsNullOrEmpty(descDir))
                {
                    Logger.Instance.W(methodName, "Faild! descDir: is empty!");
                    return false;
                }
                if (!Directory.Exists(descDir))
                {
                    // A missing destination is created here together with any missing parent
                    // folders.
                    Directory.CreateDirectory(descDir);
                }
                string[] srcFiles = Directory.GetFiles(srcDir);
                bool flag = true;
                foreach (string srcFile in srcFiles)
                {
                    string fileName = Path.GetFileName(srcFile);
                    if (lstExceptFiles != null && lstExceptFiles.Exists(o => o.ToLower() == fileName.ToLower()))
                    {
                        continue;
                    }
                    string descFile = Path.Combine(descDir, fileName);
                    try
                    {
                        File.Copy(srcFile, descFile, true);
                    }
                    catch (Exception)
                    {
                        flag = false;
                    }
                }
                return flag;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "CopyFolder failed!");
                Logger.Instance.W(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        public bool CheckFileListExist(IAddinParams addinParams)
        {
            // Checks that the main add-in DLL exists in the setup directory, then that each listed
            // add-in file whose path ends in dll exists too. Other files are not checked. A null
            // addinParams throws and returns false through the outer catch.
            string methodName = "InstallHelper.CheckFileListExist";
            try
            {
                // 先判断主文件是否存
                string dllFilePath = Path.Combine(addinParams.AddInSetupDir, addinParams.AddInDllFile);
                // Logging has its own try so that a failure reading OsParams does not stop the
                // file checks.
                try
                {
                    Logger.Instance.I(methodName, "OsParams.Is64BitOs: " + OsParams.Is64BitOs);
                    Logger.Instance.I(methodName, "addinParams.AddInDllFile: " + addinParams.AddInDllFile);
                }
                catch(Exception ex)
                {
                    Logger.Instance.E(methodName, ex.Message, ex);
                }
                if (!File.Exists(dllFilePath))
                {
                    Logger.Instance.I(methodName, "CheckFileListExist failed! " + "\"" + dllFilePath + "\"" + " is not exist");
                    return false;
                }
                foreach (string filePath in addinParams.AddInFiles)
                {
                    string path = Path.Combine(addinParams.AddInSetupDir, filePath);
                    // The suffix test is case-sensitive and has no dot, so a name ending in .DLL
                    // is not checked.
                    if (path.EndsWith("dll") && !File.Exists(path))
                    {
                        Logger.Instance.I(methodName, "CheckFileListExist failed! " + "\"" + filePath + "\"" + " is not exist");
                        return false;
                    }
                }

                Logger.Instance.I(methodName, "CheckFileListExist success!");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.I(methodName, "CheckFileListExist failed!");
                Logger.Instance.W(methodName + " Exception=", ex.Message, ex);
                return false;
            }
        }

        public static void UpdateAddinsSetupDir()
        {
            // Empties the current setup directory. If a file cannot be deleted, it tries the same
            // path with (1), (2) and so on appended, until a directory is missing, empty or
            // emptied. Example: a locked file in C:\Addins gives C:\Addins(1). Each suffix is
            // added to the original path, not stacked. Any exception keeps the previous directory.
            try
            {
                string oldSetupDir = peAddinsSetupDir;
                string newSetupDir = oldSetupDir;
                int dirIndex = 1;
                while (!TryRemoveAllFiles(newSetupDir))
                {
                    newSetupDir = oldSetupDir + "(" + (dirIndex++) + ")";
                }
                peAddinsSetupDir = newSetupDir;
            }
            catch
            {

            }
        }

        private static bool TryRemoveAllFiles(string dir)
        {
            // Deletes only top-level files and keeps subdirectories. Returns false on the first
            // file that cannot be deleted, and the files deleted before it stay gone.
            try
            {
                if (!Directory.Exists(dir))
                {
                    return true;
                }
                string[] files = Directory.GetFiles(dir);
                if (files.Length == 0)
                {
                    return true;
                }
                foreach (string file in files)
                {
                    File.Delete(file);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string GetStringMD5(string sDataIn)
        {
            // Hashes the UTF-8 bytes of the string and returns 32 lowercase hex characters. A null
            // input throws and yields an empty string.
            try
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] bytValue = Encoding.UTF8.GetBytes(sDataIn);
                byte[] bytHash = md5.ComputeHash(bytValue);
                md5.Clear();
                string sTemp = "";
                for (int i = 0; i < bytHash.Length; i++)
                {
                    // X gives a single digit for bytes below 16, so PadLeft restores two digits:
                    // 0x0A becomes A, then 0A, then 0a after ToLower.
                    sTemp += bytHash[i].ToString("X").PadLeft(2, '0');
                }
                return sTemp.ToLower();
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string GetFileMD5(string file)
        {
            // Uses the same hex format as GetStringMD5, over the file's bytes, which are all read
            // into memory first. A missing file or a read error gives an empty string.
            try
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return string.Empty;
                }
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] bytValue = File.ReadAllBytes(file);
                byte[] bytHash = md5.ComputeHash(bytValue);
                md5.Clear();
                string sTemp = "";
                for (int i = 0; i < bytHash.Length; i++)
                {
                    sTemp += bytHash[i].ToString("X").PadLeft(2, '0');
                }
                return sTemp.ToLower();
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
