/*
 * Holds paths fixed when the type first initializes, all under the running executable's folder,
 * plus a format string filled with name, version and public key token.
 */
using System;
using System.IO;
using System.Reflection;

namespace PEAddInDeployment
{
    static class InstallSettings
    {
        public static readonly string ExeDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) ?? "";
        public static readonly string PeAddinsSrcDir = Path.Combine(ExeDir, "AddIns");
        public static readonly string PeAddinsSetupDir = Path.Combine(ExeDir, "PeAddins");
        public static readonly string AssemblyInfoFromat = "{0}, Version={1}, Culture=neutral, PublicKeyToken={2}";
    }
}
