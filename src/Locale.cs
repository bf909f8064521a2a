/// <summary>
/// Unknown is 0 so an unset locale never maps to a language.
/// </summary>
public enum Locale
{
    /// <summary>
    /// 不明
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// 英語（US）
    /// </summary>
    enUS,

    /// <summary>
    /// 中国語（TW）
    /// </summary>
    zhTW,
}
