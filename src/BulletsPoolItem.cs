/*
 * Serializable pool entry for one bullet prefab: start count, whether the pool may grow, and
 * whether the bullet has a PhotonView.
 */
using System;
using UnityEngine;

[Serializable]
class BulletsPoolItem
{
    [SerializeField] internal CollisionEffectsController pooledBullet;
    [SerializeField] internal int pooledAmount = 20;
    [SerializeField] internal bool willGrow = true;
    public bool hasPhotonView;
}
