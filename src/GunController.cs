/*
 * Drives a pickable 2D gun: it waits on the ground with a not-taken effect and a timed fade-out,
 * attaches to a character's GunPosition when a body-layer collider touches it, and fires while
 * that holder's input is active. Pickup goes through CollisionControl offline or through the
 * CollisionControlNetwork RPC online. FixedUpdate then counts fire-rate and hold time before
 * calling Fire, which spawns shells, a muzzle flash and pooled bullets. The shared field gp marks
 * whether the gun is held. ResetState clears it and restarts the fade-out after spawn or after a
 * punch drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using ArtificialIntelligence.Events;
using Ragdoll.Upgrades;
using Cinemachine;

public class GunController : MonoBehaviour
{
    public GunObject asset;
    /// <summary>
    /// When true, ResetState starts DisableGun, so a gun nobody takes fades out and stops colliding
    /// after gameSettings.disableGunTime.
    /// </summary>
    public bool disableAfterSpawn = true;
    public Transform shootPoint;
    /// <summary>
    /// Flash uses this to choose between replaying the flash particle system in place (true) or
    /// taking a pooled copy of its GameObject and placing it at shootPoint (false).
    /// </summary>
    public bool isFlashChild = true;
    /// <summary>
    /// Effect while the weapon is not taken
    /// </summary>
    public ParticleSystem notTakenEffect;

    /// <summary>
    /// Current holder of the gun; null means nobody holds it. FixedUpdate does nothing while it is
    /// null, and OnTriggerEnter2D refuses a pickup while it is set.
    /// </summary>
    internal GunPosition gp;

    /// <summary>
    /// Seconds since the last shot, advanced in FixedUpdate. ResetState sets it to asset.fireRate,
    /// so the fire-rate wait is already met unless an upgrade Rate adds to it.
    /// </summary>
    private float time;
    public ParticleSystem flash;
    public bool rotateFlash;
    /// <summary>
    /// Read only by Flash, and only when both rotateFlash and isFlashChild are true.
    /// </summary>
    public rotType rotationType;
    /// <summary>
    /// Cleared for the whole of BurstFireCooldown, so FixedUpdate cannot start a new shot during a
    /// burst or its cooldown.
    /// </summary>
    internal bool canShoot = true;
    public Transform shellPosition;

    public enum rotType
    {
        type1,
        type2,
        type3,
    }

    private Collider2D col;
    internal Rigidbody2D rb;
    [HideInInspector]
    public PhotonView pView;
    /// <summary>
    /// Cleared when the gun is taken, when DisableGun runs out, and after a punch drop until
    /// NewTakeCooldown ends. OnTriggerEnter2D ignores bodies while it is false.
    /// </summary>
    private bool canBeTaken = true;
    /// <summary>
    /// used only inside particle system with flash. To rotate it correctly
    /// </summary>
    public ParticleSystem flashParticleToRotate;
    private ParticleSystem.MainModule flashMain;
    /// <summary>
    /// Start rotation of the flash particles in degrees, read once in Awake and used as the base
    /// angle in Flash.
    /// </summary>
    private float flashStartRot;

    private AudioClip shootAudio;
    private WeaponUpgradeData upgrades;
    private CinemachineImpulseSource impulse;
    /// <summary>
    /// Seconds the fire input has been held. A shot fires only once this exceeds
    /// asset.shootDelayTime, and it returns to 0 when the joystick returns to zero.
    /// </summary>
    private float shootDelay;
    private SpriteRenderer rend;
    private SpriteRenderer[] renderers;
    /// <summary>
    /// Handle of the running DisableGun coroutine, kept so StopDisableGun can cancel it.
    /// </summary>
    private Coroutine disableGun;
    private DisableGunEffect disableGunEffect;
    private AimController aim;

    /// <summary>
    /// Both events start with empty handlers, so invoking them with no subscribers does not throw.
    /// </summary>
    public event System.Action GunTaken = () => { };
    public event System.Action AfterPunchDrop = () => { };
    /// <summary>
    /// Looping fire sound whose volume AudioControl ramps up and down.
    /// </summary>
    private AudioSource source;

    /// <summary>
    /// Caches components and adds the DisableGunEffect and AimController helpers. It reads
    /// notTakenEffect.gameObject directly, so that field has to be assigned before the gun wakes.
    /// </summary>
    void Awake()
    {
        source = GetComponent<AudioSource>();
        if(source != null)
        {
            // The loop starts silent and stays silent until AudioControl raises the volume.
            source.volume = 0;
        }

        rend = GetComponent<SpriteRenderer>();
        renderers = GetComponentsInChildren<SpriteRenderer>();
        col = GetComponent<Collider2D>();
        rb = GetComponent<Rigidbody2D>();
        pView = GetComponent<PhotonView>();
        impulse = GetComponent<CinemachineImpulseSource>();
        disableGunEffect = notTakenEffect.gameObject.AddComponent<DisableGunEffect>();
        disableGunEffect.gun = gameObject;

        aim = gameObject.AddComponent<AimController>();
        aim.gun = this;

        if(flashParticleToRotate != null)
        {
            flashMain = flashParticleToRotate.main;
            // Particle startRotation is stored in radians. Converting it here lets Flash add Euler
            // angles in degrees and convert the sum back.
            flashStartRot = flashMain.startRotation.constant * Mathf.Rad2Deg;
        }else if(flash != null)
        {
            flashMain = flash.main;
            flashStartRot = flashMain.startRotation.constant * Mathf.Rad2Deg;
        }

        // shootAudio stays null when no audio entry matches asset.weaponType.
        if(AudioManager.instance.audioFiles.GetAudioByEnum(asset.weaponType) != null)
            shootAudio = AudioManager.instance.audioFiles.GetAudioByEnum(asset.weaponType).shootAudio;
    }

    /// <summary>
    /// Runs each time a pooled gun is reactivated. Upgrades are cleared because SetUpgrades picks
    /// them again from whoever takes the gun next; the collider and the pickup flag are restored.
    /// </summary>
    private void OnEnable()
    {
        upgrades = null;
        ResetState();
        col.enabled = true;
        canBeTaken = true;
    }

    private void OnDisable()
    {
        // A gun returned to the pool must not keep fading or keep showing its aim line.
        StopDisableGun();
        SetAim(false);
    }

    /// <summary>
    /// Reseting all variables for reusing after spawn and after dropping
    /// </summary>
    private void ResetState()
    {
        canShoot = true;
        // DisableGun leaves the body kinematic, so it is made dynamic again here to let the gun
        // fall.
        rb.isKinematic = false;
        disableGunEffect.onCallback = false;
        rend.enabled = true;
        gp = null;
        SetAim(false);
        if (notTakenEffect != null)
        {
            var main = notTakenEffect.main;
            main.simulationSpeed = 1f;
            // With the Callback stop action, Unity notifies scripts on the effect's GameObject,
            // including the DisableGunEffect added in Awake, when the effect stops.
            main.stopAction = ParticleSystemStopAction.Callback;
            notTakenEffect.Play();
        }
        // Cancels any fade that is already running and restores full sprite opacity before a new
        // fade may start, so only one DisableGun runs at a time.
        StopDisableGun();
        if (disableAfterSpawn)
        {
            disableGun = StartCoroutine(DisableGun());
        }
        transform.localScale = Vector3.one;
        // Unparenting lets the gun drop as a free physics object after it leaves a holder.
        transform.parent = null;
        rb.gravityScale = 3f;
        if(source != null)
        {
            source.volume = 0f;
            source.Stop();
        }
        enabled = true;
        time = asset.fireRate;
    }

    /// <summary>
    /// Does nothing while the sprite is hidden. Touching a walkable layer, or anything on the gun's
    /// own layer, raises OnSpawnGun. Only a collider on the body mask, with no holder and
    /// canBeTaken set, goes on to pickup.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(rend != null)
        {
            if (!rend.enabled)
            {
                return;
            }
        }

        // A mask contains a layer when OR-ing in that layer's bit leaves the mask unchanged. For
        // example, mask 0b1000 with layer 3 gives 0b1000, which is equal, so true; with layer 2 it
        // gives 0b1100, which is not equal, so false.
        bool onWalkable = (GlobalController.instance.gameSettings.layerMask.walkableLayer.value == (GlobalController.instance.gameSettings.layerMask.walkableLayer | (1 << other.gameObject.layer)));
        bool sameLayer = gameObject.layer == other.gameObject.layer;
        if (onWalkable || sameLayer)
        {
            EventManager.OnSpawnGun(this);
        }

        bool isBody = GlobalController.instance.gameSettings.layerMask.bodyLayerMask == (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | (1 << other.gameObject.layer));
        bool hasHolder = (gp != null);
        bool cannotBeTaken = !canBeTaken;
        if (!isBody || hasHolder || cannotBeTaken)
        {
            return;
        }

        EventManager.OnRaisedGun(this);
        // The aim is shown at once; the pickup methods hide it again if the holder is refused.
        SetAim(true);
        if (PhotonNetwork.IsConnected)
        {
            PhotonView view = null;
            // The Player tag and its PhotonView may sit either on the touching collider or on its
            // direct parent.
            if (other.CompareTag("Player"))
            {
                view = other.GetComponent<PhotonView>();
            }
            else if (other.transform.parent != null && other.transform.parent.CompareTag("Player"))
            {
                view = other.transform.parent.GetComponent<PhotonView>();
            }
            // Only the client that owns the touching player sends the request, so one touch
            // produces one RPC rather than one from every client.
            if (view != null && view.Owner == PhotonNetwork.LocalPlayer)
            {
                pView.RPC(nameof(CollisionControlNetwork), RpcTarget.All, view.ViewID);
            }
        }
        else
        {
            CollisionControl(other);
        }
    }

    #region Network
    [PunRPC]
    private void CollisionControlNetwork(int id)
    {
        // The first pickup to arrive wins; a later one for the same gun is dropped on every client.
        if (gp != null) return;
        PhotonView player = PhotonView.Find(id);
        gp = player.GetComponent<GunPosition>();
        // The holder must exist, be enabled and not be a HarleyQueen with an active hammer.
        // IsHarleyHammer runs first and also clears gp in that case.
        if (!IsHarleyHammer(gp) && gp != null && gp.enabled)
        {
            GunTaken();
            StopDisableGun();
            DisableNotTakenEffect();
            canBeTaken = false;
            col.enabled = false;

            // The owner's actor number is passed to GlobalController.IsLocal to pick local or
            // remote upgrade data.
            SetUpgrades(player.Owner.ActorNumber);
            // Only the owning client asks the player to attach the gun, and it does so through an
            // RPC to all clients.
            if (player.IsMine)
            {
                player.RPC("GetGun", RpcTarget.All, pView.ViewID);
            }
        }
        else
        {
            gp = null;
            SetAim(false);
        }
    }
    #endregion

    /// <summary>
    /// Offline pickup path. If neither the collider nor its parent is tagged Player, gp stays null
    /// and the refusal branch runs.
    /// </summary>
    private void CollisionControl(Collider2D other)
    {
        if (other.CompareTag("Player") || (other.transform.parent != null && other.transform.parent.CompareTag("Player")))
        {
            // Searches the collider and its ancestors for the GunPosition.
            gp = other.GetComponentInParent<GunPosition>();
            
        }
        if (!IsHarleyHammer(gp) && gp != null && gp.enabled)
        {
            GunTaken();
            StopDisableGun();
            DisableNotTakenEffect();
            canBeTaken = false;
            col.enabled = false;
            // GlobalController.IsLocal gets 0 for a Player holder and 1 for any other type.
            if (gp.type != CharacterType.Player)
            {
                SetUpgrades(1);
            }
            else
            {
                SetUpgrades(0);
            }
            gp.GetGun(rb);
            // The event's target is the bot's or the player's current character, chosen by the
            // holder type.
            if (gp.type == CharacterType.Bot)
            {
                EventManager.OnTargetGetGun(this, gp.bot.current);
            }
            else
            {
                EventManager.OnTargetGetGun(this, gp.player.current);
            }
        }
        else
        {
            gp = null;
            SetAim(false);
        }
    }

    /// <summary>
    /// Returns true, and clears gp as a side effect, when the holder is a HarleyQueen special whose
    /// hammer object is active in the hierarchy. Such a holder cannot take guns, and the callers
    /// then fall into their refusal branch.
    /// </summary>
    private bool IsHarleyHammer(GunPosition gunpos)
    {
        if (gunpos != null && gunpos.specialType == SpecialType.HarleyQueen
            && gunpos.harleyHammer != null
            && gunpos.harleyHammer.gameObject.activeInHierarchy)
        {
            gp = null;
            return true;
        }
        return false;
    }

    private void SetUpgrades(int id)
    {
        // Upgrade values are chosen by weapon type and by whether the id counts as local.
        upgrades = UpgradesData.Instance.GetUpgradeData(asset.weaponType, GlobalController.instance.IsLocal(id));
    }

    /// <summary>
    /// Runs the shooting loop only while the gun is held. The aim follows the sprite's visibility.
    /// Online, only the holder's owner counts time and decides to fire, then sends Fire to every
    /// client with a random seed.
    /// </summary>
    void FixedUpdate()
    {
        if (gp == null)
        {
            return;
        }
        SetAim(rend.enabled);
        if (!rend.enabled || (PhotonNetwork.IsConnected && !gp.photonView.IsMine))
        {
            return;
        }

        time += Time.fixedDeltaTime;

        if (gp.type != CharacterType.Bot)
        {
            // Player holders fire when alive, when time has reached fireRate plus the upgrade
            // Rate, and when input is active. Input means any nonzero joystick unless controls are
            // joyAndButs; in that case FirePressed must be true and the current character must be
            // of type Player.
            if (gp.player.alive &&
                time >= asset.fireRate + upgrades.Rate &&
                ((PlayerGlobalSettings.Instance.ControlsType != (int)InputType.joyAndButs && gp.joystick != Vector2.zero) || (PlayerGlobalSettings.Instance.ControlsType == (int)InputType.joyAndButs && gp.inputManager.FirePressed() && gp.player.current.type == CharacterType.Player)))
            {
                // The gun fires only if it is the one the holder currently uses (gp.gunRB == rb)
                // and it is not in a burst cooldown.
                if (canShoot && gp.gunRB == rb && gp.enabled)
                {
                    shootDelay += Time.fixedDeltaTime;

                    AudioControl(true);

                    // With shootDelayTime 0.1 and 0.02 s fixed steps, shootDelay reaches 0.1 after
                    // five steps, which is not greater. The first shot therefore comes on about
                    // the sixth step, around 0.12 s after the press.
                    if (shootDelay > asset.shootDelayTime)
                    {
                        int seed = Random.Range(0, 1000);
                        if (PhotonNetwork.IsConnected)
                        {
                            pView.RPC("Fire", RpcTarget.All, gp.joystick, seed);
                        }
                        else
                        {
                            Fire(gp.joystick, seed);
                        }
                        // shootDelay is not reset here, so while input stays held, later shots
                        // wait only for the fire rate.
                        time = 0f;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        else
        {
            // Bots fire locally without an RPC. If upgrades is null, the lifted sum is null and
            // the comparison is false, so the bot does not fire.
            if (time >= asset.fireRate + upgrades?.Rate)
            {
                if (gp.joystick != Vector2.zero)
                {
                    if (canShoot && gp.gunRB != null && gp.gunRB == rb && gp.enabled)
                    {
                        shootDelay += Time.fixedDeltaTime;

                        AudioControl(true);

                        if (shootDelay > asset.shootDelayTime)
                        {
                            int seed = Random.Range(0, 1000);
                            Fire(gp.joystick, seed);
                            time = 0f;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
        }

        // After release, the loop sound fades at a lower pitch and the hold timer restarts, so the
        // next press waits shootDelayTime again.
        if(gp.joystick == Vector2.zero)
        {
            AudioControl(false);
            shootDelay = 0;
        }
    }

    private void Update()
    {
        // A gun that falls below y = -30 is deactivated and reported through OnRaisedGun.
        if(transform.position.y < -30f)
        {
            gameObject.SetActive(false);
            EventManager.OnRaisedGun(this);
        }
    }

    /// <summary>
    /// Called with true while fire input is held and with false after release. Holding raises the
    /// volume by fixedDeltaTime/shootDelayTime per step, e.g. 0.2 per 0.02 s step for a 0.1 s
    /// delay, and stops the loop once shootDelay passes shootDelayTime by 0.03 s. Releasing plays
    /// at pitch 0.7 and lowers the volume by fixedDeltaTime per step, so a full volume of 1 reaches
    /// 0 in about one second.
    /// </summary>
    private void AudioControl(bool enable)
    {
        if (source == null)
            return;

        // While sound is off in settings, the source is kept muted and never started.
        if (!PlayerGlobalSettings.Instance.Sound)
        {
            if (source.volume != 0)
                source.volume = 0;
            return;
        }

        if(enable)
        {
            if (shootDelay > asset.shootDelayTime + 0.03f)
            {
                if (source.isPlaying)
                    source.Stop();

                return;
            }
                
            source.pitch = 1f;

            if (!source.isPlaying)
                source.Play();

            source.volume += 1 / asset.shootDelayTime * Time.fixedDeltaTime;
        }else
        {
            if(source.volume > 0 && !source.isPlaying)
            {
                source.Play();
            }
            source.pitch = 0.7f;

            source.volume -= Time.fixedDeltaTime;

            if (source.volume <= 0 && source.isPlaying)
            {
                source.Stop();
            }
        }
    }

    #region Shoot
    /// <summary>
    /// Online, this runs on every client through an RPC. noCooldown guns produce one shell, flash
    /// and bullet volley at once; hasCooldown guns run BurstFireCooldown instead.
    /// </summary>
    [PunRPC]
    private void Fire(Vector2 joystick, int seed)
    {
        if (asset.shootType == GunObject.type.noCooldown)
        {
            Shell();
            Flash();
            Bullet(joystick, seed);
        }
        else if (asset.shootType == GunObject.type.hasCooldown)
        {
            StartCoroutine(BurstFireCooldown());
        }
    }

    private void Flash()
    {
        // The flash angle comes from the holder's gun body, so nothing happens without one.
        if (gp == null || gp.gunRB == null)
            return;

        if(flash != null)
        {
            if (isFlashChild)
            {
                if (rotateFlash)
                {
                    if (rotationType == rotType.type2)
                    {
                        // A localScale.x of -1 marks a mirrored gun, and the angle is reflected
                        // through 180 degrees. Example for type2 with flashStartRot 10 and gun z
                        // 30: unmirrored gives 40 degrees, mirrored gives 180 - 10 + 30 = 200
                        // degrees, each then converted to radians.
                        if (gp.gunRB.transform.localScale.x == -1)
                        {
                            flashMain.startRotation = (180 - flashStartRot + gp.gunRB.transform.rotation.eulerAngles.z) * Mathf.Deg2Rad;
                        }
                        else
                        {
                            flashMain.startRotation = (flashStartRot + gp.gunRB.transform.rotation.eulerAngles.z) * Mathf.Deg2Rad;
                        }
                    }
                    else if (rotationType == rotType.type1)
                    {
                        if (gp.gunRB.transform.localScale.x == -1)
                        {
                            flashMain.startRotation = (180 - gp.gunRB.transform.rotation.eulerAngles.z) * Mathf.Deg2Rad;
                        }
                        else
                        {
                            flashMain.startRotation = (0 - gp.gunRB.transform.rotation.eulerAngles.z) * Mathf.Deg2Rad;
                        }
                    }
                    else if (rotationType == rotType.type3)
                    {
                        if (gp.gunRB.transform.localScale.x == -1)
                        {
                            flashMain.startRotation = (180 - flashStartRot + gp.gunRB.transform.rotation.eulerAngles.z) * Mathf.Deg2Rad;
                        }
                        else
                        {
                            flashMain.startRotation = (0 - gp.gunRB.transform.rotation.eulerAngles.z) * Mathf.Deg2Rad;
                        }
                    }
                }

                // Stopping and clearing first makes a rapid shot restart the flash instead of
                // leaving it mid-play.
                if (flash.isPlaying)
                {
                    flash.Stop();
                    flash.Clear();
                }
                flash.Play();
            }
            else
            {
                var flashT = ObjectPooler.instance.GetPooledObject(flash.gameObject, default, default);

                if (rotateFlash)
                {
                    flashT.transform.right = gp.gunRB.transform.right;
                }

                flashT.transform.position = shootPoint.position;
                flashT.SetActive(true);
            }
        }
    }


    /// <summary>
    /// Plays the shot sound, then shakes the camera and vibrates only for the local holder: the
    /// owner online, or a holder with a player offline. It spawns burstAmount plus ceil(ExtraBurst)
    /// bullets, so 3 and 0.5 give 4. Seeding Random with the shared seed makes the spread angles in
    /// SetBulletProps match across clients.
    /// </summary>
    [PunRPC]
    private void Bullet(Vector2 joystick, int seed)
    {
        AudioManager.instance.PlayOneShotShootMixer(shootAudio);

        if (impulse != null)
        {
            if(PhotonNetwork.IsConnected && gp.photonView.IsMine || (!PhotonNetwork.IsConnected && gp.player != null))
            {
                impulse.GenerateImpulse();
                if(PlayerGlobalSettings.Instance.Vibro)
                    AndroidVibration.Vibrate(30);
            }
            
        }

        Random.InitState(seed);

        for (int b = 0; b < asset.burstAmount + Mathf.CeilToInt(upgrades.ExtraBurst); b++)
        {
            Quaternion rotation = Quaternion.FromToRotation(Vector3.right, joystick.normalized);
            // The pool returns the bullet and a flag; when the flag is set, the bullet's
            // properties are set on every client through its PhotonView id.
            var bulletController = ObjectPooler.instance.GetPooledBullet(asset.bullet, shootPoint.position, rotation);

            CollisionEffectsController bullet = bulletController.Item1;
            if(bullet == null)
            {
                // If the pool has no bullet, the rest of the volley is skipped.
                break;
            }
            if (bulletController.Item2)
            {
                pView.RPC("SetBulletPropsNet", RpcTarget.All, bullet.GetComponent<PhotonView>().ViewID, joystick);
            }
            else
            {
                SetBulletProps(bullet, joystick);
            }
        }
    }

    [PunRPC]
    private void SetBulletPropsNet(int id, Vector2 joystick)
    {
        SetBulletProps(PhotonView.Find(id).GetComponent<CollisionEffectsController>(), joystick);
    }

    /// <summary>
    /// Places, activates and configures one bullet from the upgrade values, then rotates it by a
    /// random spread within plus or minus (halfSpreadAngle + Spread/2). For example,
    /// halfSpreadAngle 5 and Spread 4 give an angle between -7 and 7 degrees.
    /// </summary>
    private void SetBulletProps(CollisionEffectsController bullet, Vector2 joystick)
    {
        bullet.transform.position = shootPoint.position;
        bullet.transform.rotation = Quaternion.FromToRotation(Vector3.right, joystick.normalized);
        bullet.lifeTimeMod = upgrades.BulletLifeTime;
        bullet.gameObject.SetActive(true);
        bullet.shootedUnit = gp.user;
        bullet.extraDamage = upgrades.Damage;
        bullet.targetTransform = gp.otherTarget;
        bullet.crabSpeedMod = upgrades.CrabSpeed;

        // The layer is set before the shield is ignored, and the spread is applied before the
        // velocity so the bullet moves along its spread direction.
        SetBulletLayer(bullet);
        SetIgnoreCollision(bullet.col);

        float spreadAngle = Random.Range(-asset.halfSpreadAngle - (upgrades.Spread / 2), asset.halfSpreadAngle + (upgrades.Spread / 2));
        bullet.transform.Rotate(0f, 0f, spreadAngle);

        if (asset.bulletType == GunObject.btype.bullet)
        {
            bullet.rb.velocity = bullet.transform.right * (asset.bulletSpeed + upgrades.Distance);
        }

        else if (asset.bulletType == GunObject.btype.line)
        {
            bullet.ld.lineForce = asset.lineForce;
            bullet.ld.DrawLine(bullet.gameObject.layer);
        }
    }

    /// <summary>
    /// Unless the bullet's explosion hits all bodies, its layer is chosen from the holder's body
    /// layer, so bullets from each side get that side's bullet layer. A holder on any other layer
    /// leaves the bullet's layer unchanged.
    /// </summary>
    private void SetBulletLayer(CollisionEffectsController bullet)
    {
        if ((bullet.explosionCon != null && !bullet.explosionCon.explodeAllBodies) || bullet.explosionCon == null)
        {
            if (gp.gameObject.layer == GlobalController.instance.gameSettings.layerMask.bodyLayer)
            {
                bullet.gameObject.layer = GlobalController.instance.gameSettings.layerMask.playerBulletLayer;
            }
            else if (gp.gameObject.layer == GlobalController.instance.gameSettings.layerMask.enemyBodyLayer)
            {
                bullet.gameObject.layer = GlobalController.instance.gameSettings.layerMask.enemyBulletLayer;
            }
            else if (gp.gameObject.layer == GlobalController.instance.gameSettings.layerMask.secondBodyLayer)
            {
                bullet.gameObject.layer = GlobalController.instance.gameSettings.layerMask.secondPlayerBulletLayer;
            }
            else if (gp.gameObject.layer == GlobalController.instance.gameSettings.layerMask.secondEnemyBodyLayer)
            {
                bullet.gameObject.layer = GlobalController.instance.gameSettings.layerMask.secondEnemyBulletLayer;
            }
        }
    }

    /// <summary>
    /// Makes the bullet pass through the holder's own shield. When both shields exist, the
    /// witcherShield check runs second and overwrites the result, so only that collider is ignored.
    /// </summary>
    private void SetIgnoreCollision(Collider2D bulletCol)
    {
        Collider2D shieldCollider = null;
        if (gp.type == CharacterType.Player)
        {
            if (gp.player.specials != null && gp.player.specials.wwShield != null)
            {
                shieldCollider = gp.player.specials.wwShield.col;
            }
        }
        else
        {
            if (gp.bot.specials != null && gp.bot.specials.wwShield != null)
            {
                shieldCollider = gp.bot.specials.wwShield.col;
            }
        }
        if (gp.type == CharacterType.Player)
        {
            if (gp.player.specials != null && gp.player.specials.witcherShield != null)
            {
                shieldCollider = gp.player.specials.witcherShield.col;
            }
        }
        else
        {
            if (gp.bot.specials != null && gp.bot.specials.witcherShield != null)
            {
                shieldCollider = gp.bot.specials.witcherShield.col;
            }
        }
        if (shieldCollider != null)
        {
            Physics2D.IgnoreCollision(bulletCol, shieldCollider, true);
        }
    }

    private void Shell()
    {
        // A shell is spawned only when both the prefab and the spawn point are set.
        if(asset.shellPrefab != null && shellPosition != null)
        {
            GameObject shell = ObjectPooler.instance.GetPooledObject(asset.shellPrefab, default, default);
            shell.transform.position = shellPosition.position;
            shell.SetActive(true);
        }
    }

    /// <summary>
    /// Blocks firing, fires shotsToCooldown plus floor(ExtraShot) shots separated by fireRate plus
    /// Rate with no wait after the last, then waits cooldownTime plus Cooldown. Example with 3
    /// shots, rate 0.1 and cooldown 1 and no upgrades: shots fire at 0, 0.1 and 0.2 s, and canShoot
    /// returns at 1.2 s. Losing the holder ends the burst early and restores canShoot.
    /// </summary>
    IEnumerator BurstFireCooldown()
    {
        canShoot = false;

        for (int i = 0; i < asset.shotsToCooldown + Mathf.FloorToInt(upgrades.ExtraShot); i++)
        {
            if (gp == null)
            {
                canShoot = true;
                yield break;
            }

            Shell();
            Flash();

            int seed = Random.Range(0, 1000);
            // Fire already runs on every client, so shell and flash play locally everywhere, while
            // only the master client sends the Bullet RPC.
            if (PhotonNetwork.IsConnected)
            {
                if (PhotonNetwork.IsMasterClient)
                    pView.RPC(nameof(Bullet), RpcTarget.All, gp.joystick, seed);
                
            }
            else
            {
                Bullet(gp.joystick, seed);
            }

            if (i != asset.shotsToCooldown + Mathf.FloorToInt(upgrades.ExtraShot) - 1)
            {
                yield return new WaitForSeconds(asset.fireRate + upgrades.Rate);
            }
        }

        if(asset.weaponType == WeaponType.LaserGun)
        {
            AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.laserOverload);
        }
        

        yield return new WaitForSeconds(asset.cooldownTime + upgrades.Cooldown);
        canShoot = true;
    }
    #endregion

    public void SetAim(bool b)
    {
        // Each value is written only when it differs from the current state.
        if(aim != null)
        {
            if(aim.line != null && aim.line.enabled != b)
                aim.line.enabled = b;

            if (aim.enabled != b)
                aim.enabled = b;
        }
    }

    /// <summary>
    /// Drops the gun after its holder is punched: it resets state, blocks pickup, pushes the gun
    /// with a random horizontal force within plus or minus dropGunForce.x and an upward
    /// dropGunForce.y (both halved when release is true), then starts NewTakeCooldown.
    /// </summary>
    internal void SetAfterPunchState(bool release)
    {
        AfterPunchDrop();
        ResetState();
        canBeTaken = false;

        if (!release)
        {
            rb.AddForce(new Vector2(Random.Range(-GlobalController.instance.gameSettings.dropGunForce.x, GlobalController.instance.gameSettings.dropGunForce.x), GlobalController.instance.gameSettings.dropGunForce.y), ForceMode2D.Impulse);
        }
        else
        {
            rb.AddForce(new Vector2(Random.Range(-GlobalController.instance.gameSettings.dropGunForce.x, GlobalController.instance.gameSettings.dropGunForce.x), GlobalController.instance.gameSettings.dropGunForce.y) / 2, ForceMode2D.Impulse);
        }
        StartCoroutine(NewTakeCooldown());
    }

    /// <summary>
    /// The collider returns after 0.2 s, and the gun can be taken again only after a further
    /// takeCooldown seconds.
    /// </summary>
    IEnumerator NewTakeCooldown()
    {
        yield return new WaitForSeconds(0.2f);
        col.enabled = true;
        yield return new WaitForSeconds(GlobalController.instance.gameSettings.takeCooldown);
        canBeTaken = true;
    }

    /// <summary>
    /// Raises the simulation speed and stops emitting, so the remaining particles play out faster.
    /// </summary>
    private void DisableNotTakenEffect()
    {
        if (notTakenEffect != null)
        {
            var main = notTakenEffect.main;
            main.simulationSpeed = 1.5f;
            notTakenEffect.Stop();
        }
    }

    /// <summary>
    /// Cancels the fade and restores full opacity on every child sprite.
    /// </summary>
    void StopDisableGun()
    {
        if (disableGun != null)
        {
            StopCoroutine(disableGun);
        }
        disableGunEffect.onCallback = false;
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].color = Color.white;
        }
    }

    /// <summary>
    /// After disableGunTime, a gun nobody has taken stops being collectable, freezes, and fades all
    /// sprites to transparent over 0.2 s, since time rises by deltaTime/0.2 each frame until it
    /// reaches 1. It deactivates itself only when there is no notTakenEffect; otherwise the
    /// GameObject stays active here.
    /// </summary>
    IEnumerator DisableGun()
    {
        disableGunEffect.onCallback = true;
        yield return new WaitForSeconds(GlobalController.instance.gameSettings.disableGunTime);
        canBeTaken = false;
        rb.isKinematic = true;
        col.enabled = false;
        DisableNotTakenEffect();
        float time = 0;
        Color targetColor = new Color(1f, 1f, 1f, 0f);
        while (time < 1)
        {
            time += Time.deltaTime / 0.2f;
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].color = Color.Lerp(Color.white, targetColor, time);
            }
            yield return null;
        }
        if (notTakenEffect == null)
        {
            gameObject.SetActive(false);
        }
        disableGun = null;
    }
}
