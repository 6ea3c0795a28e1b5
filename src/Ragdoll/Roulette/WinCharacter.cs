using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;

namespace Ragdoll.Roulette
{
    /// <summary>
    /// Shows the hero won on the wheel: a copy of that hero's display model under this object,
    /// removed again when the prize banner closes.
    /// </summary>
    internal class WinCharacter : MonoBehaviour
    {
        [System.Serializable] private class Model
        {
            [SerializeField] internal HeroType type;
            [SerializeField] internal GameObject prefab;
        }

        [SerializeField] List<Model> models = new List<Model>();
        GameObject current;

        internal void SetCharacter(HeroType type)
        {
            DestroyCharacter();
            Model model = models.Find(a => a.type == type);
            if (model != null && model.prefab != null)
            {
                current = Instantiate(model.prefab, transform);
            }
        }

        internal void DestroyCharacter()
        {
            if (current != null)
            {
                Destroy(current);
            }
            current = null;
        }
    }
}
