/*
 * Pairs a bonus upgrade field with its sprite and a description read through GetDesc.
 */
using System;
using UnityEngine;

namespace Ragdoll.Upgrades
{
    [Serializable]
    public struct BonusFieldImage
    {
        public BonusUpgradeField type;
        public Sprite image;
        [SerializeField]
        private string desc;

        internal string GetDesc() => desc;
    }
}
