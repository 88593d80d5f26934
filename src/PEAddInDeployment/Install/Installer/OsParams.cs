/*
 * Holds static facts about the machine that decide whether deployment may proceed. The static
 * constructor logs the OS bitness, warns if the OS is not compatible, and caches the runtime
 * version from VersionInfo once per process. IsValidEnvironment combines the live OS check with
 * that cached value.
 */
using System;

namespace PEAddInDeployment.Install.Installer
{
    class OsParams
    {
        static OsParams()
        {
            // Tag must be assigned before Init, which passes it to every log call.
            Tag = "OsParams";
            Init();
        }

        public static bool Is64BitOs
        {
            get { return Environment.Is64BitOperatingSystem; }
            private set { }
        }

        public static bool IsCompatibleOs
        {
            get
            {
                var os = Environment.OSVersion;
                var pid = os.Platform;
                switch (pid)
                {
                    case PlatformID.Win32NT:
                        // Only Win32NT with a major version of 5 or higher passes, so version 6.1
                        // passes and 4.0 fails; any other platform fails.
                        return os.Version.Major >= 5;
                }
                return false;
            }
            private set { }
        }

        public static bool IsValidRuntime
        {
            // A null or empty result from GetRuntimeVersion makes IsValidEnvironment false.
            get { return !string.IsNullOrEmpty(DoNetRuntime); }
            private set { }
        }

        public static string DoNetRuntime { get; private set; }

        public static bool IsValidEnvironment
        {
            get { return IsCompatibleOs && IsValidRuntime; }
            private set { }
        }

        private static readonly string Tag;

        private static void Init()
        {
            Logger.Instance.I(Tag, string.Format("OsBits: {0}", VersionInfo.CurOsBits));

            if (!IsCompatibleOs)
            {
                Logger.Instance.I(Tag, "Not compatible operating system!");
            }

            DoNetRuntime = VersionInfo.GetRuntimeVersion();
            if (string.IsNullOrEmpty(DoNetRuntime))
            {
                Logger.Instance.I(Tag, "No valid .net framework runtime!");
            }
        }
    }
}
