namespace UnityEngine.UI.Extensions.CharacterStore
{
    /// <summary>
    /// How a hero is sold in the store. A price of 0 means not for that currency; ads is the number
    /// of videos that unlock it; a Facebook or Instagram hero is unlocked by visiting link.
    /// </summary>
    [System.Serializable]
    public class StoreData
    {
        public string CharacterName;
        public int points;
        public int souls;
        public int ads;
        public bool forFacebook;
        public bool forInstagram;
        public string link;

        internal bool CanBuyForAds()
        {
            return ads > 0;
        }
    }
}
