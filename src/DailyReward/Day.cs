/*
 * Holds one calendar card's UI in a normal and a selected variant, which Customizer toggles, plus
 * an animator object used as a brief flash. StartRoutine shows that object for 1.32 seconds, and
 * the routine field keeps runs from overlapping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DailyReward
{
    //DayController
    class Day : MonoBehaviour
    {
        /// <summary>
        /// Chest days get the Last background sprites in Customizer.
        /// </summary>
        [SerializeField]
        internal bool isChestDay; 
        #region Unselected day
        [HeaderAttribute("Normal")]
        [SerializeField]
        internal Image rewardNormal;
        [SerializeField]
        internal Image rewardNormalIcon;
        [SerializeField]
        internal Text rewardAmountNormal;
        [SerializeField]
        internal Text dayNormal;
        [SerializeField]
        internal Image normalTextMiniWindow;
        #endregion

        #region Selected day
        [HeaderAttribute("Selected")]
        [SerializeField]
        internal Image rewardSelected;
        [SerializeField]
        internal Image rewardSelectedIcon;
        [SerializeField]
        internal Text rewardAmountSelected;
        [SerializeField]
        internal Text daySelected;
        [SerializeField]
        internal Image selectedTextMiniWindow;

        /// <summary>
        /// Shown during a flash, by StartRoutine here or by Customizer's own coroutine.
        /// </summary>
        [SerializeField]
        internal Animator ClaimedSelectedAnimator; 
        #endregion
        private Coroutine routine;

        internal void StartRoutine()
        {
            // A call while the flash is running is ignored, so the flash is neither restarted nor
            // doubled.
            if (routine == null)
            {
                routine = StartCoroutine(SetNextSelectedOnCurrentClaimed());
            }

        }

        private IEnumerator SetNextSelectedOnCurrentClaimed()
        {
            ClaimedSelectedAnimator.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.32F);
            ClaimedSelectedAnimator.gameObject.SetActive(false);
            // Clearing the handle lets the next StartRoutine call flash again.
            routine = null;
        }

        /// <summary>
        /// Deactivation stops the flash, so it ends here and the next StartRoutine plays it again.
        /// </summary>
        private void OnDisable()
        {
            if (routine == null) { return; }
            ClaimedSelectedAnimator.gameObject.SetActive(false);
            routine = null;
        }
    }
}
