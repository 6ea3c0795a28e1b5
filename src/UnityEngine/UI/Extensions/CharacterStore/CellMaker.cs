using System.Collections.Generic;

namespace UnityEngine.UI.Extensions.CharacterStore
{
    /// <summary>
    /// Makes one store cell per hero, in order, under the scroll content, and loads each hero's
    /// saved state, so a cell's position in the scroll is its hero's index in all.
    /// </summary>
    public class CellMaker : MonoBehaviour
    {
        public List<Character> all = new List<Character>();
        [SerializeField] internal CharacterCell cellPrefab;
        [SerializeField] internal Transform content;

        void Awake()
        {
            foreach (var c in all)
            {
                if (c.cell == null)
                {
                    c.cell = Instantiate(cellPrefab, content);
                }
                c.Init();
            }
        }
    }
}
