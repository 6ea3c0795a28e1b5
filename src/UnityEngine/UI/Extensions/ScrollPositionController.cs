using System;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Turns the store scroll's position into the index of the cell in view, one cell every
    /// cellSize along the scroll, and tells the store (OnIndexChange) each time that index changes.
    /// </summary>
    public class ScrollPositionController : MonoBehaviour
    {
        public static event Action<int> OnIndexChange;

        [SerializeField] internal ScrollRect scroll;
        [SerializeField] float cellSize = 100f;

        int current = -1;

        void Update()
        {
            RectTransform content = scroll.content;
            if (content == null || content.childCount == 0)
            {
                return;
            }
            // Later cells come into view as the content moves up (vertical) or left (horizontal).
            float offset = scroll.vertical ? content.anchoredPosition.y : -content.anchoredPosition.x;
            int index = Mathf.Clamp(Mathf.RoundToInt(offset / cellSize), 0, content.childCount - 1);
            if (index != current)
            {
                current = index;
                OnIndexChange?.Invoke(index);
            }
        }

        /// <summary>
        /// Scrolls straight to a cell (an index out of range goes to the nearest cell) and tells the
        /// store, even when the cell was already in view, so its buttons are set up again.
        /// </summary>
        public void SetScrollPosition(int index)
        {
            RectTransform content = scroll.content;
            index = Mathf.Clamp(index, 0, Mathf.Max(0, content.childCount - 1));
            scroll.StopMovement();
            content.anchoredPosition = scroll.vertical ? new Vector2(content.anchoredPosition.x, index * cellSize)
                : new Vector2(-index * cellSize, content.anchoredPosition.y);
            current = index;
            OnIndexChange?.Invoke(index);
        }
    }
}
