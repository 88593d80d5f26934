namespace PEAddInDeployment.Compacts.Utilities
{
    /// <summary>
    /// å®ä¹äºæä»¶/æä»¶å¤¹çç±»å
    /// </summary>
    internal enum FileType
    {
        /// <summary>
        /// ç±»åéæ³ä¸ä¸åå¨çæä»¶å¯¹è±¡
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// å¬éå çæ®éæä»¶
        /// </summary>
        File = 1,
        /// <summary>
        /// æä»¶å¤¹
        /// </summary>
        Directory = 2,
        /// <summary>
        /// æä»¶æ 
        /// </summary>
        Root = 3,
    }
}
