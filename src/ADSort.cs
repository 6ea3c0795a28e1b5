/// <summary>
/// Four ad kinds: banner, image, reward and full-screen video.
/// </summary>
public enum ADSort
{
    BANNER,
    IMAGE,
    REWARD,
    FULLSCREENVIDEO
}
