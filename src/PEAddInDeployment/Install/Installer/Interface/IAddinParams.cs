namespace PEAddInDeployment.Install.Installer.Interface
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Only getters are declared, so the implementing type supplies every value.
    /// </summary>
    internal interface IAddinParams
    {
        /// <summary>
        /// åç§°ç©ºé´åç§°
        /// </summary>
        String AssemblyName { get; }

        /// <summary>
        /// ç±»åå¨ç»Ÿ[å¯ä»¥å¤ä¸ªç±»][æ¯ä¸ªç±»ç»§æ¿èªCOMDAddinæ¥å£]
        /// </summary>
        String ClassName { get; }

        /// <summary>
        /// æ¯ä¸ªç±»çå¯¹åºå¨ä¸component typeçGUID
        /// [GUID ç±»åå­ºé¡»ä¸ContractsDLLåFirstQueryDLLå®ä¹ä¸è´]
        /// </summary>
        String ClassGuid { get; }

        /// <summary>
        /// GUID ç±»åå­ºé¡»ä¸ContractsDLLåFirstQueryDLLå®ä¹ä¸è´
        /// </summary>
        String AddInDllFile { get; }

        /// <summary>
        /// versionä¸ºæ²¡æ¯å­ç©ºçæ»¡æå ´è¯ªæ­»çå
        /// </summary>
        String BuildVersion { get; }

        /// <summary>
        /// pkt
        /// </summary>
        String PublicToken { get; }

        String AssmblyInfo { get; }

        /// <summary>
        /// ç¨æ¥ä»£è¡¨ç±»æ²¡æä¸ä¸ªç¹æ®è½æ¶çæ²»çæ­¥éª¤ CDD-PE
        /// </summary>
        List<String> AddInFiles { get; }

        /// <summary>
        /// AddInSetupDir and AddInDllFile are plain strings. No path format is enforced here.
        /// </summary>
        String AddInSetupDir { get; }

        /// <summary>
        /// æ¯å¦æ³¨åwow6432
        /// </summary>
        Boolean RegWow6432Node { get; }

        List<String> NeedKillProcessNames { get; }

        List<String> NeedStartProcessPaths { get; }
    }
}
