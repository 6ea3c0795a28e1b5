/*
 * Attaches a picked-up gun rigidbody to a ragdoll character with 2D joints and aims it each frame
 * from a joystick vector, for players, bots and their networked copies. GetGun chooses two-hand or
 * one-hand rigging from the gun's "twoHandGun" tag. DropGun and DropGunOnPunch detach the gun, and
 * both end in SetAfterGunState to restore arm gravity and joints. On the owning instance, or
 * offline, Update reads input, switches melee mode and sends flip changes as RPCs to all clients
 * so every copy mirrors the hands the same way. Every instance then applies aim assist and rotates
 * the gun. The joystick is streamed from owner to copies through OnPhotonSerializeView, and
 * FixedUpdate runs the HarleyQueen special's downward raycast.
 */
using UnityEngine;
using Photon.Pun;
using Ragdoll.Targets;
using Person;
using Managers;
using ArtificialIntelligence;

public class GunPosition : MonoBehaviour, IPunObservable
{
    [Header("Two Hand Gun Setup")]
    public Vector2 rightConnectedAnchor;  
    public Vector2 leftConnectedAnchor;  
    /// <summary>
    /// Chest-side anchor of the two-hand DistanceJoint2D; ChangeGunScalePos negates its x on the
    /// live joint each time the side changes.
    /// </summary>
    public Vector2 gunDefaultPosition;
    private DistanceJoint2D dJoint;
    [Header("One Hand Gun Setup")]
    public Vector2 oneHandDefaultPos;
    public float defaultArmGravity = 3;
    public Rigidbody2D shootingArm;
    /// <summary>
    /// Scales the joystick into a spring anchor offset in OneHandGunControl. Example: joystick
    /// (0.5, -1), joystickMod (2, 1) and oneHandDefaultPos.y 0.3 give the anchor (1, -0.7).
    /// </summary>
    public Vector2 joystickMod;
    private SpringJoint2D oneHandGunSJ;
    [Header("Other")]
    [SerializeField] internal CharacterType type;
    [SerializeField] internal InputManager inputManager;
    public Rigidbody2D chest;
    public DistanceJoint2D leftArm, rightArm;
    public GameObject harleyHammer;
    private HarleyHammer hHammer;
    /// <summary>
    /// Index 0 holds the left arm body and index 1 the right, both filled in Start from the arm
    /// joints' objects.
    /// </summary>
    private Rigidbody2D[] armsRB = new Rigidbody2D[2];
    internal Rigidbody2D gunRB;
    internal Player player;
    internal Bot bot;
    /// <summary>
    /// Hand orientation currently applied to the rig; Update compares it with the character's own
    /// flip and the joystick to decide when to re-rig.
    /// </summary>
    internal bool flip;
    [HideInInspector]public bool twoHands;
    [HideInInspector] public bool hasGun;
    /// <summary>
    /// May be replaced by the aim-assist direction in Update; rawJoystick keeps the input as read
    /// from the InputManager or from BotJoystick.
    /// </summary>
    [HideInInspector] public Vector2 joystick;
    internal Vector2 rawJoystick;
    private bool harleyCanHit = true;
    internal Target user;
    internal PhotonView photonView;
    internal bool melee;
    private MeleeCon meleeCon;
    /// <summary>
    /// Set by SetOtherTarget when the "allTargets" message fires; aim assist and the gizmo only run
    /// while it is set.
    /// </summary>
    internal Transform otherTarget;
    internal SpecialType specialType;
    public bool enableMelee = true;
    private void Start()
    {
        if(harleyHammer != null)
        {
            hHammer = harleyHammer.GetComponent<HarleyHammer>();
        }
        if(enableMelee)
        {
            meleeCon = GetComponent<MeleeCon>();
        }
        // Bots need a Bot component and every other type needs a Player component, since later
        // code reads flip, specials and joint limits from one of them.
        if(type == CharacterType.Bot)
        {
            bot = GetComponent<Bot>();
            if (meleeCon != null)
            {
                meleeCon.isBot = true;
            }
            if (bot.specials != null)
            {
                specialType = bot.specials.specialType;
            }
        }
        else
        {
            player = GetComponent<Player>();
            if (meleeCon != null)
            {
                meleeCon.isBot = false;
            }
            if (player.specials != null)
            {
                specialType = player.specials.specialType;
            }
        }
        photonView = PhotonView.Get(this);
        user = GetComponent<Target>();
        armsRB[0] = leftArm.GetComponent<Rigidbody2D>();
        armsRB[1] = rightArm.GetComponent<Rigidbody2D>();
        // Without a gun both arm joints are off so the arms hang loose until GetGun enables them.
        if(!hasGun)
        {
            leftArm.enabled = false;
            rightArm.enabled = false;
        }
    }
    private void TakeGunStatistic()
    {   //PlayFab statistic
        // Counts the pickup online only on the owning instance, and offline only for a Player-type
        // target outside the tutorial, so remote copies and offline bots add nothing.
        if ((PhotonNetwork.IsConnected && photonView.IsMine) ||
            (!PhotonNetwork.IsConnected && (user.type == CharacterType.Player) && !player.hm.tutorial))
        {
            PlayFabStats.instance.IncrementLocalStat(StatName.takeGun, 1, true);
        }
    }
    public void GetGun(Rigidbody2D gun)
    {
        // Drops a held gun first so its joints, scale and arm state are reset before the new gun
        // is rigged.
        if (hasGun)
            DropGun();

        if(melee)
        {
            meleeCon.StopMelee();
        }

        gunRB = gun;
        // The gun's joint holds it and gravity is zeroed so it stays in the hands; DropGun
        // reverses this with a gravity scale of 3.
        gunRB.GetComponent<Joint2D>().enabled = true;
        gunRB.gravityScale = 0;
        if (gunRB.gameObject.CompareTag("twoHandGun"))
        {
            twoHands = true;
            SetTwoHandGun();
        }
        else
        {
            twoHands = false;
            SetOneHandGun();
        }
        AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.takeGunAudio);
        TakeGunStatistic();
        // Set last because the DropGun call above clears hasGun through SetAfterGunState.
        hasGun = true;
    }
    [PunRPC]
    private void GetGun(int id)
    {
        // Resolves the gun by PhotonView id so every client rigs the same object.
        GetGun(PhotonView.Find(id).GetComponent<Rigidbody2D>());
    }
    private void SetTwoHandGun()
    {
        // Two-hand rig: a DistanceJoint2D ties the gun to the chest, and both arm joints connect
        // to the gun.
        dJoint = gunRB.GetComponent<DistanceJoint2D>();
        dJoint.enabled = true;
        dJoint.connectedBody = chest;
        dJoint.connectedAnchor = gunDefaultPosition;
        leftArm.enabled = true;
        rightArm.enabled = true;
        leftArm.connectedBody = gunRB;
        rightArm.connectedBody = gunRB;
        // If the character already faces left, the anchors are swapped and the gun mirrored at
        // once; storing the field afterwards keeps Update from flipping it a second time.
        var flip = type == CharacterType.Player ? player.flip : bot.flip;
        if (!flip)
        {
            leftArm.connectedAnchor = leftConnectedAnchor;
            rightArm.connectedAnchor = rightConnectedAnchor;
        }
        else
        {
            leftArm.connectedAnchor = rightConnectedAnchor;
            rightArm.connectedAnchor = leftConnectedAnchor;
            ChangeGunScalePos();
        }
        this.flip = flip;
        // Arms lose gravity while holding so they do not drag the gun down.
        foreach (var item in armsRB)
        {
            item.gravityScale = 0;
        }
    }
    private void SetOneHandGun()
    {
        // One-hand rig: a spring joint ties the gun to the chest, only the left arm joint
        // attaches, at the gun's origin, and its hinge limits are lifted so it can follow the aim
        // freely.
        oneHandGunSJ = gunRB.GetComponent<SpringJoint2D>();
        oneHandGunSJ.enabled = true;
        oneHandGunSJ.connectedBody = chest;
        oneHandGunSJ.connectedAnchor = oneHandDefaultPos;
        flip = type == CharacterType.Player? player.flip: bot.flip;
        leftArm.enabled = true;
        rightArm.enabled = false;
        leftArm.connectedBody = gunRB;
        leftArm.connectedAnchor = Vector2.zero;
        leftArm.GetComponent<HingeJoint2D>().useLimits = false;
        armsRB[0].gravityScale = 0;
        shootingArm.gravityScale = 0;
    }
    public void DropGun()
    {
        if (gunRB != null)
        {
            // Turns aim off, frees the gun, undoes any mirroring, unparents it and gives it
            // gravity 3, then tosses it with an impulse of 10 to the right, or to the left when
            // flipped.
            gunRB.GetComponent<GunController>().SetAim(false);
            gunRB.GetComponent<Joint2D>().enabled = false;
            gunRB.transform.localScale = Vector3.one;
            gunRB.transform.parent = null;
            gunRB.gravityScale = 3;
            if (!flip)
            {
                gunRB.AddForce(Vector2.right * 10, ForceMode2D.Impulse);
            } 
            else
            {
                gunRB.AddForce(-Vector2.right * 10, ForceMode2D.Impulse);
            }
            gunRB = null;
        }
        // Runs even without a gun, so the arms are always returned to their unarmed state.
        SetAfterGunState();
    }
    private void SetAfterGunState()
    {
        // Restores defaultArmGravity on both arm bodies and the shooting arm, disables both arm
        // joints and puts back the hinge limits that SetOneHandGun removed.
        hasGun = false;
        foreach (var item in armsRB)
        {
            item.gravityScale = defaultArmGravity;
        }
        leftArm.enabled = false;
        rightArm.enabled = false;
        leftArm.GetComponent<HingeJoint2D>().useLimits = true;
        shootingArm.gravityScale = defaultArmGravity;
    }
    [PunRPC]
    public void DropGunOnPunch(bool release)
    {
        // Unlike DropGun, no toss or scale reset happens here; the GunController decides the gun's
        // state from the release flag.
        if (gunRB != null)
        {
            gunRB.GetComponent<Joint2D>().enabled = false;
            gunRB.GetComponent<GunController>().SetAfterPunchState(release);
            gunRB = null;
        }
        SetAfterGunState(); 
    }
    [PunRPC]
    private void SetNormalGunHands()
    {
        // Sets the elbow limits for facing right; with a two-hand gun it mirrors the gun back and
        // restores the unswapped anchors.
        if(type == CharacterType.Player)
        {
            player.ChangeJointLimit(player.iAnimation.elbowJoints, player.iAnimation.elbowNormalMin, player.iAnimation.elbownNormalMax);
        }
        else
        {
            bot.ChangeJointLimit(bot.iAnimation.elbowJoints, bot.iAnimation.elbowNormalMin, bot.iAnimation.elbownNormalMax);
        }

        if (twoHands)
        {
            if(gunRB != null)
            {
                ChangeGunScalePos();
                leftArm.connectedAnchor = leftConnectedAnchor;
                rightArm.connectedAnchor = rightConnectedAnchor;
            }
        }
        if(melee)
        {
            meleeCon.SetNormalJoints();
        }
        // Cleared last so the next Update sees the new side and sends only one RPC per change.
        flip = false;
    }
    [PunRPC]
    private void SetFlippedGunHands()
    {
        if (type == CharacterType.Player)
        {
            player.ChangeJointLimit(player.iAnimation.elbowJoints, player.iAnimation.elbowFlipMin, player.iAnimation.elbowFlipMax);
        }
        else
        {
            bot.ChangeJointLimit(bot.iAnimation.elbowJoints, bot.iAnimation.elbowFlipMin, bot.iAnimation.elbowFlipMax);
        }
        if (twoHands)
        {
            if (gunRB != null)
            {
                ChangeGunScalePos();
                leftArm.connectedAnchor = rightConnectedAnchor;
                rightArm.connectedAnchor = leftConnectedAnchor;
            }
        }
        if (melee)
        {
            meleeCon.SetFlippedJoints();
        }
        flip = true;
    }
    /// <summary>
    /// Negates the gun's x scale and the DistanceJoint2D anchor x, so it toggles: anchor (0.4, 0.1)
    /// becomes (-0.4, 0.1), and a second call restores it. It relies on dJoint from SetTwoHandGun,
    /// and every caller here is in a two-hand path.
    /// </summary>
    private void ChangeGunScalePos()
    {
        Vector3 tempScale = gunRB.transform.localScale;
        tempScale.x *= -1;
        gunRB.transform.localScale = tempScale;
        Vector2 pos = dJoint.connectedAnchor;
        pos.x *= -1;
        dJoint.connectedAnchor = pos;
    }
    [PunRPC]
    private void SetMelee()
    {
        // Chooses the melee joint set that matches the current facing.
        if(flip)
        {
            meleeCon.SetFlippedJoints();
        }
        else
        {
            meleeCon.SetNormalJoints();
        }
        melee = true;
    }
    private void Update()
    {
        // Only the owner, or an offline game, reads input and sends flip and melee changes; remote
        // copies get their joystick from the stream.
        if ((PhotonNetwork.IsConnected && photonView.IsMine) || !PhotonNetwork.IsConnected)
        {
            if (type == CharacterType.Player)
            {
                // Bots get their joystick through BotJoystick instead.
                joystick = inputManager.GunJoystick();
                rawJoystick = joystick;
            }

            // Local flip is the character's facing, while this.flip is the rig's.
            var flip = type == CharacterType.Player ? player.flip : bot.flip;
            MeleeCheck();
            #region Flip hands
            // The joystick's x sign decides the side first. Example: joystick (-0.3, 0.5) while
            // unflipped sends SetFlippedGunHands. With x at 0 the hands follow the character's
            // facing.
            if (joystick.x < 0 && !this.flip)
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("SetFlippedGunHands", RpcTarget.All);
                }
                else
                {
                    SetFlippedGunHands();
                }
            }
            else if(joystick.x > 0 && this.flip)
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("SetNormalGunHands", RpcTarget.All);
                }
                else
                {
                    SetNormalGunHands();
                }
            }
            else if(joystick.x == 0 && flip != this.flip)
            {
                if(flip)
                {
                    if (PhotonNetwork.IsConnected)
                    {
                        photonView.RPC("SetFlippedGunHands", RpcTarget.All);
                    }
                    else
                    {
                        SetFlippedGunHands();
                    }
                }
                else
                {
                    if (PhotonNetwork.IsConnected)
                    {
                        photonView.RPC("SetNormalGunHands", RpcTarget.All);
                    }
                    else
                    {
                        SetNormalGunHands();
                    }
                }
            }
            #endregion
        }
        // Runs on every instance, so remote copies aim with the streamed joystick.
        if(gunRB != null)
        {
            // Aim assist, for players only, applies within distanceToCheck of the target when the
            // joystick is nonzero and within assistAngle of it. It replaces the joystick with the
            // unit direction from gun to target, and that value is what gets streamed.
            if(otherTarget != null)
            if (type == CharacterType.Player && Vector2.Distance(transform.position, otherTarget.position) < GlobalController.instance.gameSettings.distanceToCheck &&
                Vector2.Angle(joystick, otherTarget.position - gunRB.transform.position) < GlobalController.instance.gameSettings.assistAngle
                 && joystick != Vector2.zero)
            {
                joystick = (otherTarget.position - gunRB.transform.position).normalized;
            }

            if (!twoHands)
            {
                OneHandGunControl();
            }

            // A mirrored gun's right axis points backwards, so -joystick keeps the barrel pointing
            // along the input.
            if(gunRB.transform.localScale.x < 0)
            {
                gunRB.transform.right = -joystick;
            }
            else
            {
                gunRB.transform.right = joystick;
            }
            // Keeps only the z angle so no x or y rotation left by setting transform.right
            // remains.
            gunRB.transform.rotation = Quaternion.Euler(0, 0, gunRB.transform.rotation.eulerAngles.z);
        }
    }
    private void FixedUpdate()
    {
        if ((PhotonNetwork.IsConnected && photonView.IsMine) || !PhotonNetwork.IsConnected)
        {
            // Only the owner or an offline game raycasts; the hit itself goes out to all copies
            // through HarleyHit.
            HarleyQueen();
        }
    }
    internal void BotJoystick(Vector2 normalizedDirection)
    {
        joystick = normalizedDirection;
        rawJoystick = joystick;
    }
    private void MeleeCheck()
    {
        // Holding a gun clears melee locally, without an RPC.
        if(hasGun && melee)
        {
            melee = false;
        }
        // In moveAndShoot mode a player's melee is driven by the trigger callbacks instead of the
        // joystick; bots use the joystick here as well as the triggers.
        InputType input = (InputType)PlayerGlobalSettings.Instance.ControlsType;
        if (type == CharacterType.Player)
        {
            if (hasGun || meleeCon == null || input == InputType.moveAndShoot) return;

            // Melee starts when the joystick leaves zero and stops when it returns; the melee flag
            // makes each change fire once.
            if (!melee && joystick != Vector2.zero)
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("SetMelee", RpcTarget.All);
                }
                else
                {
                    SetMelee();
                }
            }
            else if (melee && joystick == Vector2.zero)
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("StopMelee", RpcTarget.All);
                }
                else
                {
                    meleeCon.StopMelee();
                }
            }
        }
        else
        {
            if (hasGun || meleeCon == null) return;

            if (!melee && joystick != Vector2.zero)
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("SetMelee", RpcTarget.All);
                }
                else
                {
                    SetMelee();
                }
            }
            else if (melee && joystick == Vector2.zero)
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("StopMelee", RpcTarget.All);
                }
                else
                {
                    meleeCon.StopMelee();
                }
            }
        }
    }
    private void HarleyQueen()
    {
        // Skipped unless the special is HarleyQueen and the cooldown has ended.
        if (specialType != SpecialType.HarleyQueen ||!harleyCanHit) return;
        
        RaycastHit2D raycast;
        int layerMask;
        // Searches the opposite side: a character not on bodyLayer looks for "body", one on it
        // looks for "enemyBody".
        if(gameObject.layer != GlobalController.instance.gameSettings.layerMask.bodyLayer)
        {
            layerMask = LayerMask.GetMask("body");
        }
        else
        {
            layerMask = LayerMask.GetMask("enemyBody");
        }
        raycast = Physics2D.Raycast(transform.position, Vector2.down, GlobalController.instance.gameSettings.specials.raycastLength, layerMask);
        // Fires only on a head hit while the hammer is not already active.
        if (raycast &&!harleyHammer.activeSelf)
        {
            if(raycast.rigidbody.gameObject.CompareTag("head"))
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("HarleyHit", RpcTarget.All, raycast.point);
                }
                else
                {
                    HarleyHit(raycast.point);
                }
            }
        }
    }
    [PunRPC]
    private void HarleyHit(Vector2 point)
    {
        // Starts the cooldown, aims the hammer at the hit point and shows it; HarleyCanHit ends
        // the cooldown after harleyHitCooldown seconds.
        harleyCanHit = false;
        hHammer.target = point;
        harleyHammer.SetActive(true);
        Invoke(nameof(HarleyCanHit), GlobalController.instance.gameSettings.specials.harleyHitCooldown);
    }
    private void HarleyCanHit()
    {
        harleyCanHit = true;
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (meleeCon == null) return;
        var layerTarget = GlobalController.instance.gameSettings.layerMask.bodyLayerMask;
        // Removes the own layer from the body mask; badLayer is true when the other collider's
        // layer bit is already in it. Example: mask bits 8 and 9 with own layer 8 leave bit 9, so
        // a collider on 9 matches and one on 8 does not.
        var layerMask = (LayerMask)((int)layerTarget & ~(1 << gameObject.layer));
        bool badLayer = layerMask.value == (layerMask | (1 << other.gameObject.layer));
        InputType input = (InputType)PlayerGlobalSettings.Instance.ControlsType;
        if (type == CharacterType.Player)
        {
            // Players in moveAndShoot enter melee on touching another body, and bots do when their
            // joystick is nonzero. The master client broadcasts the change; any other instance,
            // connected or not, applies it locally.
            if (badLayer && input == InputType.moveAndShoot && !melee)
            {
                if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
                {
                    photonView.RPC("SetMelee", RpcTarget.All);
                }
                else
                {
                    SetMelee();
                }
            }
        }
        else
        {
            if (badLayer && joystick != Vector2.zero && !melee)
            {
                if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
                {
                    photonView.RPC("SetMelee", RpcTarget.All);
                }
                else
                {
                    SetMelee();
                }
            }
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if (meleeCon == null) return;
        var layerTarget = GlobalController.instance.gameSettings.layerMask.bodyLayerMask;
        var layerMask = (LayerMask)((int)layerTarget & ~(1 << gameObject.layer));
        bool badLayer = layerMask.value == (layerMask | (1 << other.gameObject.layer));
        InputType input = (InputType)PlayerGlobalSettings.Instance.ControlsType;
        if (type == CharacterType.Player)
        {
            // Mirrors the enter logic: leaving another body stops melee under the same conditions.
            if (badLayer && input == InputType.moveAndShoot && melee)
            {
                if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
                {
                    photonView.RPC("StopMelee", RpcTarget.All);
                }
                else
                {
                    meleeCon.StopMelee();
                }
            }
        }
        else
        {
            if (badLayer && joystick == Vector2.zero && melee)
            {
                if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
                {
                    photonView.RPC("StopMelee", RpcTarget.All);
                }
                else
                {
                    meleeCon.StopMelee();
                }
            }
        }
    }
    private void OneHandGunControl()
    {
        // The gun is mirrored (x scale -1) when the joystick points left or the rig is flipped,
        // otherwise it is set to 1; the scale is written only when it differs.
        if (joystick.x < 0 || flip)
        {
            if (gunRB.transform.localScale.x != -1)
            {
                Vector2 scale = gunRB.transform.localScale;
                scale.x = -1;
                gunRB.transform.localScale = scale;
            }
        }
        else if (joystick.x > 0 || !flip)
        {

            if (gunRB.transform.localScale.x != 1)
            {
                Vector2 scale = gunRB.transform.localScale;
                scale.x = 1;
                gunRB.transform.localScale = scale;
            }
        }
        // With input, x is joystick.x times joystickMod.x and does not add the default x. When
        // idle, x goes to plus or minus oneHandDefaultPos.x by facing, and y equals
        // oneHandDefaultPos.y because the joystick is zero.
        Vector2 pos = oneHandGunSJ.connectedAnchor;
        if (joystick != Vector2.zero)
        {
            pos.x = joystick.x * joystickMod.x;
            pos.y = oneHandDefaultPos.y + joystick.y * joystickMod.y;
        }
        else
        {
            if (!flip)
            {
                if (pos.x != oneHandDefaultPos.x)
                {
                    pos.x = oneHandDefaultPos.x;
                }
            }
            else
            {
                if (pos.x != -oneHandDefaultPos.x)
                {
                    pos.x = -oneHandDefaultPos.x;
                }
            }
            pos.y = oneHandDefaultPos.y + joystick.y;
        }
        oneHandGunSJ.connectedAnchor = pos;
    }
    /// <summary>
    /// The owner writes its joystick, already altered by aim assist, and copies read it every
    /// serialization.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(joystick);
        }
        else
        {
            joystick = (Vector2)stream.ReceiveNext();
        }
    }
    /// <summary>
    /// Online the owner and offline a player get their target from
    /// HealthDamageManager.FindOtherTarget; online copies and offline bots target the local player.
    /// </summary>
    private void SetOtherTarget()
    {
        if(PhotonNetwork.IsConnected)
        {
            if(photonView.IsMine)
            {
                otherTarget = FindObjectOfType<HealthDamageManager>().FindOtherTarget();
            }
            else
            {
                otherTarget = Player.LocalPlayerInstance.transform;
            }
        }
        else
        {
            if (type == CharacterType.Player)
            {
                otherTarget = FindObjectOfType<HealthDamageManager>().FindOtherTarget();
            }
            else
            {
                otherTarget = Player.LocalPlayerInstance.transform;
            }
        }
    }
    private void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled object gets no "allTargets"
        // callbacks.
        Messenger.AddListener("allTargets", SetOtherTarget);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener("allTargets", SetOtherTarget);
    }
    private void OnDrawGizmosSelected()
    {
        // Draws the assist range as a ray of length distanceToCheck from the gun toward the
        // target.
        if (gunRB != null&& otherTarget != null)
        {
            Gizmos.DrawRay(gunRB.position, (otherTarget.position - gunRB.transform.position).normalized * GlobalController.instance.gameSettings.distanceToCheck);
        }
    }
}
