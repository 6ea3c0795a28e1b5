namespace UnityEngine.UI.Extensions.CharacterStore
{
    /// <summary>
    /// A hero's cell in the store scroll; its image shows whether the hero is locked, bought or chosen.
    /// </summary>
    public class CharacterCell : MonoBehaviour
    {
        public Image img;
    }
}
