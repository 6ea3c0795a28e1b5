namespace UnityEngine.UI.Extensions.CharacterStore
{
    /// <summary>
    /// The store's logo and title, and the logo sprites for epic and normal heroes and for the
    /// screens outside the store.
    /// </summary>
    [System.Serializable]
    public class CharNames
    {
        public Image Logo;
        public Text LogoTitle;
        public Sprite epic;
        public Sprite normal;
        public Sprite logoSprite;
    }
}
