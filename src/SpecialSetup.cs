/*
 * Serializable group of the heroes' ability tuning, one inspector header per hero. The
 * initializers are defaults only; a serialized copy in a scene or asset overrides them.
 */
using System;
using UnityEngine;

// Tuning of the heroes' special abilities (SpecialsCon, Health, GunPosition, WitcherShield).
[Serializable]
public class SpecialSetup
{
    [Header("Aquaman")]
    public float healthToEnable = 30f;
    public float shieldAbsorb = 50f;
    public float shieldHealth = 50f;
    public GameObject shield;
    public GameObject shieldHit;

    [Header("Poison Ivy")]
    public float timeEnabled = 3f;
    public float rate = 0.5f;
    public float damage = 2f;

    [Header("Deadpool")]
    public float healDeltaTime = 1f;
    public float hpToHeal = 1f;

    [Header("Wonder Woman")]
    public int hitsToBlock = 3;
    public GameObject wwShield;

    [Header("Witcher")]
    public float witcherShieldTime = 3f;
    public GameObject witcherShieldPrefab;

    [Header("Harley Queen")]
    public float raycastLength = 2f;
    public float harleyHitCooldown = 1f;

    [Header("Rick")]
    public int cyclesToCheck = 10;
    public float rickMoveTime = 0.5f;
    public GameObject teleport;
    public GameObject portalExpl;
}
