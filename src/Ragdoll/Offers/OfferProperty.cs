/*
 * Inspector-wired banner of one offer with its accept and refuse buttons.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ragdoll.Offers
{
    // One offer's banner with its accept and refuse buttons.
    [Serializable]
    public class OfferProperty
    {
        public GameObject banner;
        public Button yes;
        public Button no;

        internal void Bind(UnityAction onYes, UnityAction onNo)
        {
            // Each call adds listeners again, so binding twice runs both handlers twice.
            yes.onClick.AddListener(onYes);
            no.onClick.AddListener(onNo);
            // The banner starts hidden until Show.
            banner.SetActive(false);
        }

        internal void Show()
        {
            banner.SetActive(true);
        }

        internal void Hide()
        {
            banner.SetActive(false);
        }
    }
}
