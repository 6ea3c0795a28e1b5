using UnityEngine;

[CreateAssetMenu]
public class GunObject : ScriptableObject
{
    public enum type
    {
        noCooldown,
        hasCooldown
    }

    public enum btype
    {
        bullet,
        line
    }

    /// <summary>
    /// Half-width of the spread cone in degrees; SetBulletProps rolls within plus or minus this
    /// value.
    /// </summary>
    public float halfSpreadAngle;
    public float aimLength;

    [Header("Weapon Type Setup")]
    public WeaponType weaponType;

    [Header("Shoot type setup")]
    public type shootType;
    /// <summary>
    /// Shots fired per burst before cooldownTime applies; only used with hasCooldown.
    /// </summary>
    public int shotsToCooldown;
    public float cooldownTime;
    /// <summary>
    /// time to fire after joystick pressed
    /// </summary>
    public float shootDelayTime;

    [Header("Bullet setup")]
    public CollisionEffectsController bullet;
    public int burstAmount = 1;
    public btype bulletType;
    public float bulletSpeed;
    /// <summary>
    /// timeout after gun fire
    /// </summary>
    public float fireRate;
    /// <summary>
    /// for laserType
    /// </summary>
    public float lineForce;
    public GameObject shellPrefab;
}
