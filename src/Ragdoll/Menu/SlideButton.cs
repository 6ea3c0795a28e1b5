using UnityEngine;

namespace Ragdoll.Menu
{
    /// <summary>
    /// A menu button that slides off screen by offset, and back to the place it had on waking.
    /// </summary>
    [RequireComponent(typeof(SLayout))]
    internal class SlideButton : MonoBehaviour
    {
        [SerializeField] Vector2 offset = new Vector2(-400f, 0f);
        [SerializeField] float slideTime = 0.3f;

        SLayout layout;
        Vector2 standingPosition;

        void Awake()
        {
            layout = GetComponent<SLayout>();
            standingPosition = layout.position;
        }

        internal void SlideOut()
        {
            Slide(standingPosition + offset);
        }

        internal void SlideIn()
        {
            Slide(standingPosition);
        }

        void Slide(Vector2 target)
        {
            if (layout.isAnimating)
                layout.CancelAnimations();
            layout.Animate(slideTime, () => { layout.position = target; });
        }
    }
}
