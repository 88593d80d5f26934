// Stand-in for the shell extension's own assemblies, PEShellExt.dll and PEShellBase.dll, which ship with
// the product and are not in this repository. It holds only the two members that this tool reads.
using System;

namespace PEShellExt.Manager
{
    static class ShellConfigManager
    {
        /// <summary>
        /// The name of the shell extension's config file, which the add-in copy leaves out.
        /// </summary>
        public static readonly string PeShellConfig = "PeShellConfig.xml";
    }
}

namespace PEShellBase
{
    static class PeBaseSetting
    {
        /// <summary>
        /// The version of the assembly that holds this class.
        /// </summary>
        public static Version Version
        {
            get { return typeof(PeBaseSetting).Assembly.GetName().Version; }
        }
    }
}
