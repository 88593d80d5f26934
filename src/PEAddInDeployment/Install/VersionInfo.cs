/*
 * Detects what an add-in install depends on: Windows family and bitness, the installed Office
 * versions, whether the Office executable is 32- or 64-bit, and whether the .NET 4 runtime is
 * present. Office versions come from SOFTWARE\Microsoft\Office subkeys that have a
 * Common\InstallRoot key. These are read first from the registry view matching the OS bitness and,
 * on 64-bit Windows, from the 32-bit view when the native one has none. Office bitness comes from
 * the PE header machine field of the executable registered as the local COM server for Word, Excel
 * or PowerPoint. Errors become null, empty or Unknow results instead of exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using window = System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace PEAddInDeployment.Install
{
    internal static class VersionInfo
    {
        /// <summary>
        /// Win32 import; the private GetBinaryType(string) overload below wraps it and maps a
        /// failed call to NOT_EXE.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "GetBinaryType")]
        static extern bool GetBinaryType(string lpApplicationName, ref int lpBinaryType);

        public static OsBits CurOsBits
        {
            get { return Environment.Is64BitOperatingSystem ? OsBits.X64 : OsBits.X86; }
        }

        /// <summary>
        /// Recomputed on every read; several methods below switch on it and return nothing useful
        /// for Unknow.
        /// </summary>
        public static OsVersion CurOsVersion
        {
            get { return Os(); }
        }

        static OsVersion Os()
        {
            OperatingSystem os = Environment.OSVersion;
            PlatformID pid = os.Platform;
            if (pid == PlatformID.Win32NT)
            {
                // Ranges are half-open: 5.1 maps to WinXp, 6.0 and 6.1 to Win7, and 6.2 up to but
                // not including 11.0 to Win10; 5.0, 5.2, non-NT platforms and anything else fall
                // through to Unknow.
                if (os.Version.CompareTo(new Version(5, 1)) >= 0 && os.Version.CompareTo(new Version(5, 2)) < 0)
                    return OsVersion.WinXp;
                else if (os.Version.CompareTo(new Version(6, 0)) >= 0 && os.Version.CompareTo(new Version(6, 2)) < 0)
                    return OsVersion.Win7;
                else if (os.Version.CompareTo(new Version(6, 2)) >= 0 && os.Version.CompareTo(new Version(11, 0)) < 0)
                    return OsVersion.Win10;
            }

            return OsVersion.Unknow;
        }

        public static OfficeVersion[] SetupedOffices
        {
            get
            {
                return GetOffices();
            }
        }

        static OfficeVersion[] GetOffices()
        {
            try
            {
                // Returns null, never an empty array, when the OS is Unknow, no Office entry is
                // found or the lookup throws.
                if (CurOsVersion != OsVersion.Unknow)
                {
                    bool has32Bit, has64Bit;
                    List<OfficeVersion> vers = GetRegOfficeVers(out has32Bit, out has64Bit);
                    if (vers == null || vers.Count < 1)
                        return null;
                    return vers.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }

           return null;
        }

        /// <summary>
        /// has32Bit and has64Bit report which registry view held Office entries, which is
        /// registration data rather than the executable's machine type that GetOffice32Or64 reads.
        /// </summary>
        public static List<OfficeVersion> GetRegOfficeVers(out bool has32Bit, out bool has64Bit)
        {
            string regPath = @"SOFTWARE\Microsoft\Office";
            has32Bit = false;
            has64Bit = false;
            RegistryKey localMachineKey = OpenBaseKey(RegistryHive.LocalMachine);
            if (localMachineKey == null)
                return new List<OfficeVersion>();

            List<OfficeVersion> vers = GetOfficeVers(localMachineKey, regPath);
            if (vers == null || vers.Count < 1)
                vers = new List<OfficeVersion>();
            else
            {
                // The first lookup used the native view, so a hit there is attributed to the OS
                // bitness.
                if (CurOsBits == OsBits.X86)
                    has32Bit = true;
                else
                    has64Bit = true;
            }

            // On 64-bit Windows the 32-bit view is consulted only when the native view had
            // nothing, so the result never mixes entries from both views.
            if (CurOsBits == OsBits.X64 && !has64Bit)
            {
                localMachineKey = OpenBaseKey(RegistryHive.LocalMachine, true);
                if (localMachineKey == null)
                    return new List<OfficeVersion>();

                List<OfficeVersion> vers1 = GetOfficeVers(localMachineKey, regPath);
                if (vers1 != null && vers1.Count > 0)
                {
                    has32Bit = true;
                    vers.AddRange(vers1);
                }
            }

            return vers;
        }

        static List<OfficeVersion> GetOfficeVers(RegistryKey localMachineKey, string regPath)
        {
            List<OfficeVersion> vers = new List<OfficeVersion>();
            string TAG = "VersionInfo.GetOfficeVers";
            string ReplaceContent = ".0";
            try
            {
                // Only the three known OS families are scanned; for Unknow the empty list is
                // returned.
                switch (CurOsVersion)
                {
                    case OsVersion.WinXp:
                    case OsVersion.Win7:
                    case OsVersion.Win10:
                        using (RegistryKey officeKey = localMachineKey.OpenSubKey(regPath))
                        {
                            if (officeKey == null)
                            {
                                Logger.Instance.I(TAG, string.Format("GetOfficeVers failed. OpenSubKey({0}) failed.", regPath));
                                // A missing Office key yields null, which GetRegOfficeVers turns
                                // into an empty list.
                                return null;
                            }
                            string[] OfficeSubKeys = officeKey.GetSubKeyNames();
                            foreach (var key in OfficeSubKeys)
                            {
                                // Only subkey names containing ".0" are considered, and only those
                                // with a Common\InstallRoot subkey count as installed; for "16.0"
                                // the text passed on is "16".
                                if (key.Contains(ReplaceContent))
                                {
                                    using (RegistryKey commonKey = officeKey.OpenSubKey(key + @"\Common\InstallRoot"))
                                    if (commonKey != null)
                                        vers.Add(ConvertVer(key.Replace(ReplaceContent, string.Empty)));
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.I(TAG, string.Format("GetOfficeVers Exception. {0} \n {1}", ex.Message, ex.StackTrace));
            }

            return vers;
        }

        /// <summary>
        /// Parses the number and casts it to OfficeVersion when it lies between the Office2007 and
        /// Office2016 values inclusive; larger numbers become Office2016Next, and smaller, zero,
        /// empty or unparsable input becomes Unknow.
        /// </summary>
        static OfficeVersion ConvertVer(string ver)
        {
            if (!string.IsNullOrEmpty(ver))
            {
                try
                {
                    int v = 0;
                    string charExcept = ".0";
                    if (int.TryParse(ver.Replace(charExcept, ""), out v) && v != 0)
                    {
                        if (v >= (int)OfficeVersion.Office2007 && v <= (int)OfficeVersion.Office2016)
                            return (OfficeVersion)v;
                        else if (v > (int)OfficeVersion.Office2016)
                            return OfficeVersion.Office2016Next;
                    }
                }
                catch (Exception)
                {
                    return OfficeVersion.Unknow;
                }
            }

            return OfficeVersion.Unknow;
        }

        /// <summary>
        /// Picks the view from the OS bitness, not the process, so on 64-bit Windows even a 32-bit
        /// process reads the native keys instead of the Wow6432Node ones.
        /// </summary>
        public static RegistryKey OpenBaseKey(RegistryHive registryHive)
        {
            //注册表节点，节点区分32位和64位的宿主进程，默认情况下在32程序写入HKEY_LOCAL_MACHINE\SOFTWARE\XXX，
            //会被重定向到 HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\XXX，在64宿主程序里读取HKEY_LOCAL_MACHINE\SOFTWARE\XXX
            return RegistryKey.OpenBaseKey(registryHive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
        }

        /// <summary>
        /// 打开注册表节点
        /// </summary>
        /// <param name="isRegistry32"></param>
        /// <returns></returns>
        public static RegistryKey OpenBaseKey(RegistryHive registryHive, bool isRegistry32)
        {
            // isRegistry32 true forces the 32-bit view, which on 64-bit Windows is where the
            // Wow6432Node entries appear.
            return RegistryKey.OpenBaseKey(registryHive, isRegistry32 ? RegistryView.Registry32 : RegistryView.Registry64);
        }

        /// <summary>
        /// I386 maps to Bit32 and both AMD64 and IA64 map to Bit64; a missing executable or an
        /// unrecognized header gives Others.
        /// </summary>
        public static ExeBitType GetOffice32Or64()
        {
            string officeExePath = GetOfficeExePath();
            if (!string.IsNullOrEmpty(officeExePath) && File.Exists(officeExePath))
            {
                ImageFileMachine ifm = ImageFileMachine.I386;
                if (GetExePeKind(officeExePath, out ifm))
                    return ifm == ImageFileMachine.I386 ? ExeBitType.Bit32 : ExeBitType.Bit64;
            }

            return ExeBitType.Others;
        }

        static bool GetExePeKind(string fileName, out ImageFileMachine ifm)
        {
            bool isSuccess = true;
            // I386 is only the default out value; callers must check the return value, which is
            // false for a non-MZ file, an unknown machine code or any read error.
            ifm = ImageFileMachine.I386;
            try
            {
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                    return false;

                Stream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                BinaryReader br = new BinaryReader(fs);
                // 读入前两个字节，判断是不是MS DOS的可执行文件标记
                ushort mz = br.ReadUInt16();
                if (mz == 0x5a4d)
                {
                    fs.Position = 0x3c;
                    // 读入从0x3c处开始的一个四字节整数，即PE文件头部距离文件头部的字节偏移                
                    uint pe_offset = br.ReadUInt32();
                    // 转到PE文件头，跳过4字节的PE签名                
                    fs.Position = pe_offset + 4;
                    // Example: with 0x80 read at 0x3c, the machine field is read at 0x84, just
                    // past the four-byte "PE\0\0" signature.
                    ushort file_machine = br.ReadUInt16();
                    //IMAGE_FILE_MACHINE_AMD64   0x8664
                    //IMAGE_FILE_MACHINE_I386    0x014c
                    //IMAGE_FILE_MACHINE_IA64    0x0200
                    // 判断文件是否可执行平台                
                    if (file_machine == (ushort)ImageFileMachine.AMD64)
                        ifm = ImageFileMachine.AMD64;
                    else if (file_machine == (ushort)ImageFileMachine.I386)
                        ifm = ImageFileMachine.I386;
                    else if (file_machine == (ushort)ImageFileMachine.IA64)
                        ifm = ImageFileMachine.IA64;
                    else { isSuccess = false; }
                }
                else { isSuccess = false; }
                br.Close();
                fs.Close();
            }
            catch (Exception)
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Unlike GetExePeKind this asks Windows to classify the file, and the int it fills in is
        /// cast directly to BinaryType.
        /// </summary>
        static BinaryType GetBinaryType(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                    return BinaryType.NOT_EXE;

                int type = 0;
                if (GetBinaryType(fileName, ref type))
                    return (BinaryType)type;

                return BinaryType.NOT_EXE;
            }
            catch
            {
                return BinaryType.NOT_EXE;
            }
        }

        /// <summary>
        /// Tries the ProgIDs in the order Word, Excel, PowerPoint and returns the first registered
        /// local server executable that exists on disk, or an empty string.
        /// </summary>
        static string GetOfficeExePath()
        {
            try
            {
                string subCLSID = @"\CLSID";
                string[] progIds = new string[] { "Word.Document", "Excel.Workspace", "PowerPoint.Show" };
                string CLSID = "{X-X-X-X}";
                string regPath = @"SOFTWARE\Classes\CLSID\" + CLSID + @"\LocalServer32";
                switch (CurOsVersion)
                {
                    case OsVersion.WinXp:
                    case OsVersion.Win7:
                    case OsVersion.Win10:
                        {
                            foreach (var pid in progIds)
                            {
                                using (RegistryKey CLSIDKey = Registry.ClassesRoot.OpenSubKey(pid + subCLSID))
                                if (CLSIDKey != null)
                                {
                                    // The ProgID's CLSID key holds the class GUID as its default
                                    // value, which is substituted for the CLSID text in regPath to
                                    // reach LocalServer32.
                                    object clsid = CLSIDKey.GetValue(string.Empty);
                                    if (clsid is string && !string.IsNullOrEmpty(clsid as string))
                                    {
                                        string serverPath = regPath.Replace(CLSID, clsid as string);
                                        using (RegistryKey localKey = Registry.LocalMachine.OpenSubKey(serverPath))
                                        if (localKey != null)
                                        {
                                            // The default value is a command line: splitting at "
                                            // /" drops switches and trimming quotes leaves the
                                            // path, so a quoted executable path followed by
                                            // /automation becomes the bare path.
                                            string exePath = (localKey.GetValue(string.Empty) as string ?? string.Empty).Split(new[] { " /" }, StringSplitOptions.None)[0].Trim('"');
                                            if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
                                                return exePath;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch
            {

            }

            return string.Empty;
        }

        /// <summary>
        /// 获取runtime版本
        /// </summary>
        /// <returns></returns>
        public static string GetRuntimeVersion()
        {
            try
            {
                string dotNetPath = @"SOFTWARE\Microsoft\.NETFramework";  
                string InstallRoot = "InstallRoot";
                string filePrefix = "file:///";
                string pathSeparator1 = @"\";
                string pathSeparator2 = @"/";
                string regAsmPath = @"v4.0.30319/RegAsm.exe";
                string runtimeVersion = @"v4.0.30319";
                using (RegistryKey dotNetKey = Registry.LocalMachine.OpenSubKey(dotNetPath))
                if (dotNetKey != null)
                {
                    object obj = dotNetKey.GetValue(InstallRoot);
                    if (obj is string && !string.IsNullOrEmpty(obj as string))
                    {
                        string regAsmDir = (obj as string).Replace(pathSeparator1, pathSeparator2).Replace(filePrefix, string.Empty);
                        string path = Path.Combine(regAsmDir, regAsmPath);
                        // Only the 4.0 runtime is probed: its version string is returned when
                        // RegAsm.exe exists there, otherwise the method ends with an empty string.
                        if (File.Exists(path))
                            return runtimeVersion;
                    }
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// The return value says the version is 2.x or 4.x, and isVer2 tells them apart:
        /// "v2.0.50727" gives true with isVer2 true, "v4.0.30319" gives true with isVer2 false, and
        /// 5.0 or later, 1.x or text that Version cannot parse gives false.
        /// </summary>
        public static bool IsDonetFxVer2(string ver, out bool isVer2)
        {
            isVer2 = false;
            try
            {
                if (string.IsNullOrEmpty(ver))
                    return false;

                // Every "v" is removed after lowercasing, so "V4.0" and "v4.0" parse alike.
                ver = ver.ToLower().Replace("v", "");
                Version currVer = new Version(ver);

                Version ver2 = new Version("2.0");
                Version ver4 = new Version("4.0");
                Version ver5 = new Version("5.0");
                if (currVer.CompareTo(ver2) >= 0 && currVer.CompareTo(ver4) < 0)
                {
                    isVer2 = true;
                    return true;
                }
                else if (currVer.CompareTo(ver4) >= 0 && currVer.CompareTo(ver5) < 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
