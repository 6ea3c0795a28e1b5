using UnityEngine;

// What a projectile, turret shot or trap does on impact: its damage and death force, the source type that picks
// its sounds, and the pooled effects for body, obstacle and wall hits with how each is placed.
[CreateAssetMenu]
public class ImpactEffectsList : ScriptableObject
{
    public DamagebleType damagebleType;
    public WeaponType type;
    public TrapsType trapsType;
    public bool playAudio = true;

    public float damage;
    public float deathForce;

    [Header("Body")]
    public GameObject bodyImpact;
    public bool bodyImpactRotate;
    public bool flipBodyImpactEffect;
    public bool makeBodyChild;

    [Header("Obstacle")]
    public GameObject obstacleImpact;
    public bool obstacleImpactRotate;
    public bool makeObstacleChild;

    [Header("Wall")]
    public GameObject wallImpact;
    public bool wallImpactRotate;
    public bool makeWallChild;
}
