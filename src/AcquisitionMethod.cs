/// <summary>
/// Ways an item can be obtained; Unknown is 0 so an unset value falls back to it.
/// </summary>
public enum AcquisitionMethod
{
    /// <summary>
    /// 不明
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// ガチャ
    /// </summary>
    Gacha,

    /// <summary>
    /// 惑星クリア
    /// </summary>
    Planet,

    /// <summary>
    /// スコアランキング
    /// </summary>
    Score,

    /// <summary>
    /// Beatランキング
    /// </summary>
    Beat,

    /// <summary>
    /// コンボランキング
    /// </summary>
    Combo,

    /// <summary>
    /// ステージランキング
    /// </summary>
    Stage,

    /// <summary>
    /// 課金
    /// </summary>
    Purchase,

    /// <summary>
    /// キーコード
    /// </summary>
    Keycode,
}
