/*
 * Slides a set of UI RectTransforms between a standing and an outside anchored position, one step
 * per frame. MoveInSide and MoveOutSide each stop whatever slide is running and then start a
 * coroutine. That coroutine moves every object toward its target and yields a frame, until every
 * object sits exactly on its target. Calling the opposite direction mid-slide reverses it from the
 * current positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuAnimations
{
    [System.Serializable]
    internal class AnimatedRectTransform
    {
        [SerializeField] internal RectTransform rectTransform;

        [SerializeField] internal Vector2 standingPosition;

        [SerializeField] internal Vector2 outSidePosition;

        /// <summary>
        /// object is moving to outside window.
        /// </summary>
        internal void MoveToOutSide(float speed)
        {
            // MoveTowards never overshoots, so the position eventually equals the target exactly
            // and the end check can succeed. Example: speed 50 at 0.02 s per frame moves at most 1
            // unit per frame.
            rectTransform.anchoredPosition = Vector2.MoveTowards(rectTransform.anchoredPosition, outSidePosition, Time.deltaTime * speed);
        }

        /// <summary>
        /// object is moving to standing position
        /// </summary>
        internal void MoveToStandingPosition(float speed)
        {
            rectTransform.anchoredPosition = Vector2.MoveTowards(rectTransform.anchoredPosition, standingPosition, Time.deltaTime * speed);
        }
    }

    internal class SlideAnimation : MonoBehaviour
    {
        [SerializeField] internal List<AnimatedRectTransform> animatedObjects = new List<AnimatedRectTransform>();

        [Range(0, 100)]
        [SerializeField] internal float speed;

        /// <summary>
        /// Сдвигает комноту на экран.
        /// </summary>
        internal void MoveInSide()
        {
            // Stopping first keeps an unfinished outward slide from fighting the inward one in the
            // same frames.
            StopAllCoroutines();
            StartCoroutine(AnimationInSide());
        }

        /// <summary>
        /// Сдвигает комнату с экрана.
        /// </summary>
        internal void MoveOutSide()
        {
            StopAllCoroutines();
            StartCoroutine(AnimationOutSide());
        }

        #region In Side

        IEnumerator AnimationInSide()
        {
            // The check runs before the first step, so objects already in place, or an empty list,
            // end the coroutine at once without moving anything.
            while (!IsAllOnPlaceInSide())
            {
                foreach (var i in animatedObjects)
                    i.MoveToStandingPosition(speed);
                yield return null;
            }
        }

        #endregion

        #region Out Side

        IEnumerator AnimationOutSide()
        {
            while (!IsAllOnPlaceOutSide())
            {
                foreach (var i in animatedObjects)
                    i.MoveToOutSide(speed);
                yield return null;
            }
        }

        #endregion

        #region Checking if animation ended.

        bool IsAllOnPlaceInSide()
        {
            // Unity's Vector2 == compares with a small tolerance, so this holds as soon as
            // MoveTowards has landed on the target.
            if (animatedObjects.TrueForAll(a => a.rectTransform.anchoredPosition == a.standingPosition))
                return true;
            return false;
        }

        bool IsAllOnPlaceOutSide()
        {
            if (animatedObjects.TrueForAll(a => a.rectTransform.anchoredPosition == a.outSidePosition))
                return true;
            return false;
        }

        #endregion

    }
}
