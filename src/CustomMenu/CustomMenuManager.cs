using System.Collections.Generic;
using UnityEngine;

namespace CustomMenu
{
    /// <summary>
    /// The menu tutorial. PlayerGlobalSettings.CustomMenu is its stage; each stage has a hint
    /// pointing at the button to press next, and the daily and roulette claim buttons have their
    /// own hints.
    /// </summary>
    internal class CustomMenuManager : MonoBehaviour
    {
        [SerializeField] List<GameObject> stageHints = new List<GameObject>();
        [SerializeField] GameObject dailyClaimHint;
        [SerializeField] GameObject rouletteClaimHint;
        [SerializeField] GameObject shopHint;

        void Start()
        {
            TurnClaim(true, false);
            TurnClaim(false, false);
            shopHint.SetActive(false);
            Turn(PlayerGlobalSettings.Instance.CustomMenu < stageHints.Count);
        }

        /// <summary>
        /// Shows or hides the hint of the current stage; other stages' hints are always hidden.
        /// </summary>
        internal void Turn(bool isOn)
        {
            int stage = PlayerGlobalSettings.Instance.CustomMenu;
            for (int i = 0; i < stageHints.Count; i++)
            {
                stageHints[i].SetActive(isOn && i == stage);
            }
        }

        internal void TurnClaim(bool isDaily, bool isOn)
        {
            (isDaily ? dailyClaimHint : rouletteClaimHint).SetActive(isOn);
        }

        /// <summary>
        /// A tutorial prize was claimed: the next stage begins, with its hint hidden until shown.
        /// </summary>
        internal void Claim()
        {
            Turn(false);
            PlayerGlobalSettings.Instance.CustomMenu++;
            PlayerGlobalSettings.Instance.SaveToDefaultPath();
        }

        internal void TurnForShopOn()
        {
            shopHint.SetActive(true);
        }
    }
}
