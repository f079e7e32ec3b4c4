namespace ResidentApplication
{
    /// <summary>
    /// 改竄検査の状態（MainWindow.kbnTemper）。kbnTemper は 0 で始まり、タイマーはそれを待機中と読む
    /// </summary>
    public enum KBN_MAINWINDOW
    {
        SECEED = 0,     // 待機中
        EXEC,           // 検査中
        SECEED_VERIFY,  // 検査終了、異常なし
        FAILED_VERIFY,  // 検査終了、異常あり
        FAILED,         // 中止または失敗
    }
}
