/// <summary>
/// Where an offer or reward appears; 0 is reserved for Unknown.
/// </summary>
public enum Placement
{
    /// <summary>
    /// 不明
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// ショップ
    /// </summary>
    Shop,

    /// <summary>
    /// ダブルアップ
    /// </summary>
    Double,

    /// <summary>
    /// 戦闘報酬
    /// </summary>
    Reward,

    /// <summary>
    /// リトライ
    /// </summary>
    Retry,

    /// <summary>
    /// リセット
    /// </summary>
    Change,

    /// <summary>
    /// クエスト
    /// </summary>
    Quest,
}
