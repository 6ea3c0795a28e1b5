/// <summary>
/// 激励广告类型
/// BANNER横幅类型;NORMAL_1普通类型1竖屏类型;NORMAL_2普通类型2横屏类型;
/// NATIVE_1原生类型1竖屏类型;NATIVE_2原生类型2横屏类型;
/// </summary>
public enum ADType
{
    NORMAL_1,
    NORMAL_2,
    NATIVE_1,
    NATIVE_2,
    NATIVE_MUL,
    /// <summary>
    /// BANNER, REWARD and FULLSCREENVIDEO also exist in ADSort but at other positions, so their int
    /// values differ: BANNER is 5 here and 0 there.
    /// </summary>
    BANNER,
    BANNER_NATIVE,
    BANNER_TEMPLET,
    REWARD,
    FULLSCREENVIDEO
}
