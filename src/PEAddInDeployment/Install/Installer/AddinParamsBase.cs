/*
 * Base class for add-in parameter sets. Derived classes fill the virtual properties through their
 * protected setters. AssmblyInfo and AddInSetupDir are computed on every read and ignore
 * assignments.
 */
using System.Collections.Generic;
using PEAddInDeployment.Install.Installer.Interface;

namespace PEAddInDeployment.Install.Installer
{
    abstract class AddinParamsBase : IAddinParams
    {
        public virtual string AssemblyName { get; protected set; }
        public virtual string ClassName { get; protected set; }
        public virtual string ClassGuid { get; protected set; }
        public virtual string AddInDllFile { get; protected set; }
        public virtual string BuildVersion { get; protected set; }
        public virtual string PublicToken { get; protected set; }

        public virtual string AssmblyInfo
        {
            get
            {
                // Fills InstallSettings.AssemblyInfoFromat with name, version and token in that
                // order, so all three should be set before this is read.
                return string.Format(InstallSettings.AssemblyInfoFromat, AssemblyName, BuildVersion, PublicToken);
            }
            protected set
            {
            }
        }

        /// <summary>
        /// 必须是绝对路径，且文件存在
        /// </summary>
        public virtual List<string> AddInFiles { get; protected set; }
        public virtual string AddInSetupDir
        {
            get
            {
                // Every add-in shares the installer-wide setup directory unless a subclass
                // overrides this getter.
                return InstallHelper.PeAddinsSetupDir;
            }
            protected set {}
        }

        public virtual bool RegWow6432Node { get; protected set; }

        /// <summary>
        /// 在某些场合下(比如文字分栏)，进程需要被杀掉，然后再重新启动
        /// </summary>
        public virtual List<string> NeedKillProcessNames { get; protected set; }
        /// <summary>
        /// Unlike the other properties this one is not virtual, so subclasses can assign it but not
        /// override it.
        /// </summary>
        public List<string> NeedStartProcessPaths { get; protected set; }
    }
}
