namespace UnityEngine.UI.Extensions.CharacterStore
{
    /// <summary>
    /// A hero's saved state: which hero, whether it is bought and chosen, and how many store videos were watched for it.
    /// </summary>
    public class CharacterObject : ScriptableObject
    {
        public HeroType characterType;
        public bool isUnlocked;
        public bool isSelected;
        public bool isGirl;
        public bool isSpecial;
        public int adsShowed;
    }
}
