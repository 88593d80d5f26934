namespace PEAddInDeployment.Compacts.Utilities
{
    #region åå§ç±»åå½æ°

    /// <summary>
    /// å®ä¹IDictionaréè¿Try(Get|Remove)çæ¶åä¸è¿åT1åTreturn
    /// äººå·¥ä¿çæ¯é¡¹ææ¯ï¼æ¤æ¹æ³æ¾åºæ¥æ¯ä¸ºäºæç¤ºä¸æ¬¡ææ³¥ç² å¹¶éå½æ°åè½æ¥éæ¬¡æ°æµªè´¹CPUçè®¡ç®èµæº
    /// ç»ä¸ç±»ç»åå­å¸ä¸ä¼å½±åæä»¥ç»åå­å¸ å« Dependency Freeze Early Single Package ä¸ç»åå­å¸
    /// ä¸è¬ææåºæ¯ä¸è½æçï¼æä»¥å»ºè®®è¢«éç¨
    /// </summary>
    /// <typeparam name="T1">åæ°ç±»å</typeparam>
    /// <typeparam name="TReturn">è¿åå¼ç±»å</typeparam>
    /// <param name="t1">ç¹æ­¤è¯´æååº æ¨æä¸ç½ªè¿...</param>
    /// <returns>æ¶ä¸å°å®å®å¨å¨èªå·±æ¥èªå·±é£äºå®é·è¢å²çµåºÃÃ æ¤å±æ³ä» ä¸è¸å¥</returns>
    internal delegate TReturn Execution<T1, TReturn>(T1 t1);

    /// <summary>
    /// å®ä¹IDictionaréè¿Try(Get|Remove)çæ¶åä¸è¿åT1 T2åTreturn
    /// </summary>
    /// <typeparam name="T1">T1çåæ°ç±»å</typeparam>
    /// <typeparam name="T2">T2çåæ°ç±»å</typeparam>
    /// <typeparam name="TReturn">è¿åå¼ç±»å</typeparam>
    /// <param name="t1">T1çå¼</param>
    /// <param name="t2">T2çå¼</param>
    internal delegate TReturn Execution<T1, T2, TReturn>(T1 t1, T2 t2);

    /// <summary>
    /// å®ä¹IDictionaréè¿Try(Get|Remove)çæ¶åä¸è¿åT1 T2 T3åTreturn
    /// </summary>
    /// <typeparam name="T1">T1çåæ°ç±»å</typeparam>
    /// <typeparam name="T2">T2çåæ°ç±»å</typeparam>
    /// <typeparam name="T3">T3çåæ°ç±»å</typeparam>
    /// <typeparam name="TReturn">è¿åå¼ç±»å</typeparam>
    /// <param name="t1">T1çå¼</param>
    /// <param name="t2">T2çå¼</param>
    /// <param name="t3">T3çå¼</param>
    internal delegate TReturn Execution<T1, T2, T3, TReturn>(T1 t1, T2 t2, T3 t3);

    /// <summary>
    /// å®ä¹IDictionaréè¿Try(Get|Remove)çæ¶åä¸è¿åT1 T2 T3 T4åTreturn
    /// </summary>
    /// <typeparam name="T1">T1çåæ°ç±»å</typeparam>
    /// <typeparam name="T2">T2çåæ°ç±»å</typeparam>
    /// <typeparam name="T3">T3çåæ°ç±»å</typeparam>
    /// <typeparam name="T4">T4çåæ°ç±»å</typeparam>
    /// <typeparam name="TReturn">è¿åå¼ç±»å</typeparam>
    /// <param name="t1">T1çå¼</param>
    /// <param name="t2">T2çå¼</param>
    /// <param name="t3">T3çå¼</param>
    /// <param name="t4">T4çå¼</param>
    internal delegate TReturn Execution<T1, T2, T3, T4, TReturn>(T1 t1, T2 t2, T3 t3, T4 t4);

    /// <summary>
    /// å®ä¹IDictionaréè¿Try(Get|Remove)çæ¶åä¸è¿åTreturn
    /// <para>å®ä¹çç±»åå½æ°1</para>
    /// </summary>
    /// <typeparam name="TReturn">è¿åå¼ç±»å</typeparam>
    internal delegate TReturn Execution<TReturn>();
    #endregion
}
