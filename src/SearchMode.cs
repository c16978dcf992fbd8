namespace CSM.Controls
{
    /// <summary>
    /// 検索方式を表す値
    /// </summary>
    public enum SearchMode
    {
        /// <summary>
        /// リアルタイム
        /// </summary>
        Instant = 0,

        /// <summary>
        /// 条件が入力された後、ボタンを押して検索
        /// </summary>
        Delayed = 1
    }
}
