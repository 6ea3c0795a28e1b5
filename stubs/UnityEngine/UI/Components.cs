// Stand-in for Unity UI's ScrollRect, GridLayoutGroup and GraphicRaycaster: plain state, no layout or raycasting.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        /// <summary>
        /// Only stored here; Unity updates it each frame from drags and inertia.
        /// </summary>
        public Vector2 velocity { get; set; }
        public virtual void StopMovement() => velocity = Vector2.zero;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
