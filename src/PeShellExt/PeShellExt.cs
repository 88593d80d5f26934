/*
 * Describes the shell context-menu add-in to the deployment code. ShellParams gathers the product
 * name and type from InstallParams, the shell base version, and the running assembly's directory.
 * It can also build a registry class key from the name and type to read the product's open
 * command. PeShellExtParams fills AddinParamsBase with the assembly name, class name, class GUID,
 * public key token, the Explorer process to stop and restart, and the files to deploy. It picks
 * the x64 or x86 DLL and build version from OsParams.Is64BitOs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace PEAddInDeployment.Install.Installer.PEShellExt
{
    class ShellParams
    {
        #region const varls
        public readonly string AddInShellBaseFile = "PEShellBase.dll";
        public readonly string AddInShelBusinessFile = "PEShellBusiness.dll";
        private readonly string peExeName = "PDFelement.exe";
        private readonly string productRegKey = "SyromexPDF.Document";
        private readonly string subRegPath = @"\shell\open\command";
        private readonly string filterStr = "\"%1\"";
        /// <summary>
        /// Keys are matched as substrings of the lower-cased product name, and each match
        /// overwrites the previous one.
        /// </summary>
        private Dictionary<string, string> dictMainVersion = new Dictionary<string, string> {{"6", "6"},{ "7", "7" }, };
        /// <summary>
        /// The type suffix is found by substring, so any type containing the letter "b" maps to
        /// "Business", while "std" and "pro" add nothing.
        /// </summary>
        private Dictionary<string, string> dictProductTypeSuffix = new Dictionary<string, string> {{ "std", "" }, { "pro", "" }, { "b", "Business" }, };

        #endregion

        #region properties
        public string ExeDir { get; private set; }
        public string ExePath { get; private set; }
        public string ProduceName { get; private set; }
        public string ProduceType{ get; private set; }
        public Version ShellVersion { get; private set; }
        #endregion

        #region Public Interface

        /// <summary>
        /// CodeBase is a URI, so Uri.LocalPath turns it into a file path; the assignments stop at
        /// the first exception and later properties stay null.
        /// </summary>
        public ShellParams()
        {
            try
            {
                ExeDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) ?? "";
                ExePath = Path.Combine(ExeDir, peExeName);
                ProduceName = InstallParams.ProductName;
                ProduceType = InstallParams.ProductType;
                ShellVersion = PEShellBase.PeBaseSetting.Version;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Assignments run in order and the first exception stops them, so earlier values are
        /// updated and later ones keep their old values.
        /// </summary>
        public void Refresh()
        {
            try
            {
                ProduceName = InstallParams.ProductName;
                ProduceType = InstallParams.ProductType;
                ShellVersion =  PEShellBase.PeBaseSetting.Version;
                ExeDir = GetExcutePath();
                ExePath = Path.Combine(ExeDir, peExeName);
            }
            catch
            {
            }
        }

        public static void Test()
        {
            var parmas= new ShellParams();
            parmas.Refresh();    
        }

        #endregion

        private string GetExcutePath()
        {
            return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) ?? "";
        }

        /// <summary>
        /// Opens HKEY_CLASSES_ROOT at the product key plus \shell\open\command and reads its
        /// default value; for example "C:\App\x.exe" "%1" loses the quoted %1, is trimmed, then
        /// loses its quotes, giving C:\App\x.exe. It returns "" when the key or value is missing or
        /// on any exception.
        /// </summary>
        private string GetProductExePath()
        {
            try
            {
                var fullKey = GetProductRegFullKey() + subRegPath;

                var registryKey = Microsoft.Win32.Registry.ClassesRoot;
                registryKey = registryKey.OpenSubKey(fullKey);
                if (registryKey == null) return "";

                var res = registryKey.GetValue("");

                if (res != null)
                {
                    var dirctory = res.ToString().Replace(filterStr, "").Trim().Replace("\"", "");
                    return dirctory;
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// For example, name "Suite 7" and type "Pro" give versionStr "7" and an empty suffix, so
        /// the key is productRegKey + "7"; with no match, both parts stay empty.
        /// </summary>
        private string GetProductRegFullKey()
        {
            var suffix = "";
            var versionStr = "";

            if (!string.IsNullOrEmpty(ProduceName))
            {
                var lowerName = ProduceName.ToLower();
                foreach (var keyValuePair in dictMainVersion)
                {
                    if (lowerName.Contains(keyValuePair.Key))
                    {
                        versionStr = keyValuePair.Value;
                    }
                }
            }

            if (!string.IsNullOrEmpty(ProduceType))
            {
                var lowerType = ProduceType.ToLower();

                foreach (var keyValuePair in dictProductTypeSuffix)
                {
                    if (lowerType.Contains(keyValuePair.Key))
                    {
                        suffix = keyValuePair.Value;
                    }
                }
            }
            return productRegKey + versionStr + suffix;
        }
    }

    sealed class PeShellExtParams : AddinParamsBase, Interface.IAddinParams
    {
        private readonly string assemblyName = "PEShellExt";
        private readonly string className = "PEShellExt.PeContextMenuExtension";
        private readonly string classGuid = "{098A124A-AA1C-38C8-A65E-D1199A14516A}";
        private readonly string buildVersionX86 = "1.0.0.0";
        private readonly string buildVersionX64 = "1.0.0.0";
        private readonly string AddInDllFileX86 = "PEShellExt_x86.dll";       // 鼠标右键菜单功能
        private readonly string AddInDllFileX64 = "PEShellExt_x64.dll";       // 鼠标右键菜单功能
        private readonly string publicToken = "e587f222c714508b";
        /// <summary>
        /// Explorer is the process stopped before deployment and the one started again afterwards.
        /// </summary>
        private readonly List<string> processNames = new List<string> { "explorer.exe" };
        private readonly List<string> startProcessPaths = new List<string>() { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe") };
        public ShellParams ShellParams = new ShellParams();
        
        public PeShellExtParams()
        {
            AssemblyName = assemblyName;
            ClassName = className;
            ClassGuid = classGuid;
            PublicToken = publicToken;
            NeedKillProcessNames = processNames;
            NeedStartProcessPaths = startProcessPaths;
            RegWow6432Node = false;
            
            ShellParams.Refresh();

            // Both x86 and x64 DLLs are always listed for deployment, while AddInDllFile picks
            // only one of them by OS bitness.
            AddInFiles = new List<string>()
                         {
                             ShellParams.AddInShellBaseFile, ShellParams.AddInShelBusinessFile,
                             AddInDllFileX86,AddInDllFileX64
                         };
        }

        /// <summary>
        /// The empty setter discards any assignment, so the value always follows
        /// OsParams.Is64BitOs.
        /// </summary>
        public override string AddInDllFile
        {
            get { return OsParams.Is64BitOs ? AddInDllFileX64 : AddInDllFileX86;}
            protected set { }
        }

        public override string BuildVersion { 
            get { return OsParams.Is64BitOs ? buildVersionX64 : buildVersionX86; }
            protected set { }
        }
    }
}
