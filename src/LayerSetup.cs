using System;
using UnityEngine;

// The physics layers the fighters, bullets and shields are put on, and the masks made of them.
[Serializable]
public class LayerSetup
{
    public LayerMask walkableLayer;
    public LayerMask bodyLayerMask;

    [Header("Fighters")]
    public int bodyLayer;
    public int enemyBodyLayer;
    public int secondBodyLayer;
    public int secondEnemyBodyLayer;

    [Header("Bullets")]
    public int playerBulletLayer;
    public int enemyBulletLayer;
    public int secondPlayerBulletLayer;
    public int secondEnemyBulletLayer;

    public int shieldLayer;
}
