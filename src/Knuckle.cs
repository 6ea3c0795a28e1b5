/*
 * Deals melee hits when this knuckle's collider touches another character while its owner is
 * steering the joystick. A collision first goes through ApplyDamage. That method damages the
 * struck body locally when offline or when the target is already dead; otherwise the master client
 * broadcasts damage RPCs. The knockback then runs through Punch offline, or through the
 * PunchNetwork RPC sent by the master. Both punch paths end the same way: sound and a pooled
 * effect, a chance that the target drops its gun, a possible poison buff, and setting cooldown,
 * which Update clears after the configured melee cooldown.
 */
using Managers;
using Photon.Pun;
using Ragdoll.HealthSystem;
using Ragdoll.Offers;
using Ragdoll.Targets;
using UnityEngine;

public class Knuckle : MonoBehaviour
{
    public Collider2D punchCollider;

    /// <summary>
    /// Health owner of the unit wielding this knuckle; it is the damage source and is compared
    /// against the victim to skip self-hits.
    /// </summary>
    private Target shootedUnit;
    private GunPosition gp;
    private PhotonView photonView;
    public Animator anim;

    public GameObject buffEffect;

    /// <summary>
    /// Set by every landed punch; while true, collisions are ignored until Update has counted
    /// meleeCooldown seconds in time.
    /// </summary>
    private bool cooldown;
    private float time;

    private HealthDamageManager hdm;

    void Start()
    {
        hdm = FindObjectOfType<HealthDamageManager>();
        // The owning GunPosition is taken from the grandparent, so this component must sit two
        // levels under the character.
        gp = transform.parent.parent.GetComponent<GunPosition>();
        shootedUnit = gp.GetComponent<Target>();
        photonView = GetComponent<PhotonView>();
        // Copies the parent's layer so the knuckle collides with the same layers as the hand it is
        // mounted on.
        gameObject.layer = transform.parent.gameObject.layer;
        // Without an assigned collider, a circle collider sized by knuckleRadius is added so
        // collisions still fire.
        if (punchCollider == null)
        {
            gameObject.AddComponent<CircleCollider2D>().radius = GlobalController.instance.gameSettings.knuckleRadius;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // A zero joystick means the owner is not aiming a punch, so touching someone while idle
        // does nothing.
        if (cooldown || gp == null || gp.joystick == Vector2.zero)
            return;

        // The hit counts only if the struck object or its direct parent is tagged Player; the
        // GunPosition is then searched upward from the struck object.
        GunPosition otherGp = other.gameObject.CompareTag("Player") ||
                              (other.transform.parent != null && other.transform.parent.CompareTag("Player")) ?
                              other.gameObject.GetComponentInParent<GunPosition>() : null;

        if (otherGp != null)
        {
            ApplyDamage(other);
            // Offline the punch runs locally. Online only the master sends the RPC to all, which
            // applies it on every client including the master, so a collision on a non-master
            // client adds no knockback here.
            if (!PhotonNetwork.IsConnected)
            {
                Punch(otherGp);
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                photonView.RPC("PunchNetwork", RpcTarget.All, otherGp.photonView.ViewID);
            }
        }
    }

    private void Punch(GunPosition otherGp)
    {
        if (otherGp.type == CharacterType.Player)
        {
            // Knockback replaces the chest velocity with the joystick direction scaled by
            // punchForce: a full-tilt joystick of length 1 with punchForce 20 sets a speed of 20.
            otherGp.player.ChestRB().velocity = gp.joystick * GlobalController.instance.gameSettings.punchForce;
            otherGp.player.AfterPunch();
        }
        else
        {
            otherGp.bot.ChestRB().velocity = gp.joystick * GlobalController.instance.gameSettings.punchForce;
            otherGp.bot.AfterPunch();
        }

        EffectSound();
        DropGun(otherGp);
        SetBuff(otherGp);
        cooldown = true;
    }

    [PunRPC]
    private void PunchNetwork(int viewID)
    {
        // The target is resolved from the view ID sent by the master; if that view no longer
        // exists on this client, the punch is skipped.
        PhotonView pv = PhotonView.Find(viewID);
        if (pv == null) return;
        GunPosition otherGp = pv.GetComponent<GunPosition>();
        otherGp.player.ChestRB().velocity = gp.joystick * GlobalController.instance.gameSettings.punchForce;
        otherGp.player.AfterPunch();
        EffectSound();
        DropGun(otherGp);
        SetBuff(otherGp);
        cooldown = true;
    }

    internal void ApplyDamage(Collision2D other)
    {
        IDamageable damageable = other.gameObject.GetComponentInParent<IDamageable>();
        // No damage is dealt when no IDamageable is found above the struck object, or when it
        // belongs to the puncher's own health user.
        if (damageable == null || shootedUnit == damageable.CurrentHealthUser()) return;
        damageable.SetDamageFrom(shootedUnit);

        var _applyOfferForTarget = new OneMoreChance();
        // Damage is applied locally when offline, or online when the target is already not alive;
        // otherwise only the master broadcasts it below.
        if (!PhotonNetwork.IsConnected || (PhotonNetwork.IsConnected && !damageable.Alive()))
        {
            // When OneMoreChance reports that it handled the hit and the puncher is absent or
            // still has health, no further damage is dealt.
            if (_applyOfferForTarget.GetOneMoreChanse(shootedUnit, damageable.CurrentHealthUser(), GlobalController.instance.gameSettings.punchDamage, other,
                GlobalController.instance.gameSettings.punchDeathForce, hdm, damageable) && (shootedUnit == null || (shootedUnit != null && shootedUnit.TargetHealth() > 0)))
            {
                return;
            }

            // Only hits on a body layer are credited to the damage tally.
            if (CheckBody(other.gameObject) && hdm != null)
                hdm.UpdateDamageAmount(shootedUnit, damageable.CurrentHealthUser(), GlobalController.instance.gameSettings.punchDamage);

            damageable.TakeDamage(GlobalController.instance.gameSettings.punchDamage, other, GlobalController.instance.gameSettings.punchDeathForce);
            return;
        }
        if(PhotonNetwork.IsMasterClient)
        {
            var projectileTakeDamagePhotonView = damageable.ThisPhotonView();

            if (hdm != null)
            {
                var shootedPhotonView = shootedUnit == null ? null : PhotonView.Get(shootedUnit.gameObject);
                // -2 tells receivers that there is no puncher view.
                var shootedPhotonViewID = shootedPhotonView == null ? -2 : shootedPhotonView.ViewID;
                hdm.photonView.RPC("UpdateDamageAmountNetwork", RpcTarget.All, shootedPhotonViewID, projectileTakeDamagePhotonView.ViewID, GlobalController.instance.gameSettings.punchDamage);
            }

            // Sends which body rigidbody was struck as an index into BodyRB, -1 if the list is
            // empty or the struck rigidbody is not in it; the first contact supplies the hit point
            // and normal.
            var rbIndex = damageable.BodyRB().Length == 0 ? -1 : System.Array.IndexOf(damageable.BodyRB(), other.rigidbody);
            projectileTakeDamagePhotonView.RPC("TakeDamageNetwork", RpcTarget.All, GlobalController.instance.gameSettings.punchDamage
                , other.GetContact(0).point, other.GetContact(0).normal, GlobalController.instance.gameSettings.punchDeathForce, rbIndex);
        }
    }

    private void DropGun(GunPosition otherGp)
    {
        // Random.Range with ints excludes the maximum, so the roll is 0 to 100; with dropChance
        // 30, rolls 0 to 29 drop the gun, 30 of 101 outcomes.
        if (Random.Range(0, 101) < GlobalController.instance.gameSettings.dropChance)
        {
            if (PhotonNetwork.IsConnected)
            {
                // Online, only the master sends the drop RPC to all clients, so each client drops
                // the gun once.
                if (PhotonNetwork.IsMasterClient)
                {
                    var _pv = PhotonView.Get(otherGp);
                    _pv.RPC("DropGunOnPunch", RpcTarget.All, false);
                }
            }
            else
            {
                otherGp.DropGunOnPunch(false);
            }
        }
    }

    private void SetBuff(GunPosition otherGp)
    {
        // Poison is applied only when the puncher's special is PoisonIvy; a unit without specials
        // counts as none.
        SpecialType myUnitSpecialType = SpecialType.none;
        if (gp.type == CharacterType.Player)
        {
            if (gp.player.specials != null)
                myUnitSpecialType = gp.player.specials.specialType;
        }
        else
        {
            if (gp.bot.specials != null)
                myUnitSpecialType = gp.bot.specials.specialType;
        }

        if (myUnitSpecialType != SpecialType.PoisonIvy) return;


        // A target already carrying a poison effect is left alone, so repeated punches do not
        // stack poison.
        if (otherGp.type == CharacterType.Player)
        {
            if (otherGp.player.poisonEffect == null)
            {
                otherGp.player.SetPoison(buffEffect);
            }
        }
        else
        {
            if (otherGp.bot.poisonEffect == null)
            {
                otherGp.bot.SetPoison(buffEffect);
            }
        }
    }

    private void EffectSound()
    {

        AudioManager.instance.RandomPunch();

        if (GlobalController.instance.gameSettings.punchEffect != null)
        {
            // The hit effect comes from the pool and is placed at the knuckle with rotation reset
            // before it is activated.
            GameObject hitEffectGo = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.punchEffect);
            hitEffectGo.transform.position = transform.position;
            hitEffectGo.transform.rotation = Quaternion.identity;
            hitEffectGo.SetActive(true);
        }
    }

    void Update()
    {
        if (cooldown)
        {
            time += Time.deltaTime;
            // With meleeCooldown 0.5 at 60 frames per second, the cooldown clears after about 30
            // frames, and time restarts from zero for the next punch.
            if (time >= GlobalController.instance.gameSettings.meleeCooldown)
            {
                cooldown = false;
                time = 0;
            }
        }
    }

    /// <summary>
    /// True when go's layer bit is already in the body mask: for mask 8 (layer 3), layer 3 gives 8
    /// | 8 = 8 and matches, while layer 4 gives 8 | 16 = 24 and does not.
    /// </summary>
    internal bool CheckBody(GameObject go)
    {
        var controlsLayerMask = GlobalController.instance.gameSettings.layerMask.bodyLayerMask;
        return controlsLayerMask == (controlsLayerMask | (1 << go.layer));
    }
}
