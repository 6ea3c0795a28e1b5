/*
 * Special abilities for a character, chosen by specialType and tied to the Health component on the
 * same object. Awake registers this component as health.specials so that Health can call into it.
 * Deadpool heals on a repeating timer, and WonderWoman gets a shield after a set number of hits.
 * Witcher gets a new shield whenever the old one's collider is off. Aquaman's shield absorbs a
 * share of each hit until its own points run out. Rick samples up to seven clear spots inside the
 * level bounds, then teleports to the first spot still clear, either locally or through a Photon
 * RPC to every client. Every effect comes from ObjectPooler and is placed at the position of
 * health.deathEffect.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Ragdoll.HealthSystem;
using UnityEngine;

public class SpecialsCon : MonoBehaviour
{
    private Health health;
    public SpecialType specialType;
    /// <summary>
    /// Points left on the Aquaman shield. SetAquaManShield sets them and AquaMan reduces them.
    /// </summary>
    private float aquaManShieldHealth;
    internal GameObject aquaShield;
    /// <summary>
    /// Number of WonderWomanShield calls since the last shield was spawned.
    /// </summary>
    private int damageCounter;
    internal WonderShield wwShield;
    internal WitcherShield witcherShield;
    private PolygonCollider2D levelBounds;
    /// <summary>
    /// Set to true by the first teleport; nothing in this class sets it back to false.
    /// </summary>
    internal bool rickTeleported;
    /// <summary>
    /// True only while _Teleport is moving the character.
    /// </summary>
    internal bool isRickTeleporting;
    /// <summary>
    /// Layer mask for Rick's clear-spot box checks, built in Start.
    /// </summary>
    private int rickLayermask;
    /// <summary>
    /// Candidate teleport points, filled by FindRickPoints only on the client that owns the
    /// character, or on the single client when offline.
    /// </summary>
    private List<Vector2> rickPositions = new List<Vector2>();

    private void Awake()
    {
        health = GetComponent<Health>();
        health.specials = this;
    }

    private void Start()
    {
        if (specialType == SpecialType.Deadpool)
        {
            // The method is found by its name in the string, so renaming DeadpoolHeal stops the
            // healing without any error. The first heal comes one interval after Start, then one
            // every interval.
            InvokeRepeating("DeadpoolHeal", GlobalController.instance.gameSettings.specials.healDeltaTime, GlobalController.instance.gameSettings.specials.healDeltaTime);
        }

        if (specialType == SpecialType.Rick)
        {
            // The OR of the four layer bits is inverted, so the box checks hit every layer except
            // these four.
            rickLayermask = ~(1 << LayerMask.NameToLayer("SecurityPoint") | 1 << LayerMask.NameToLayer("NodeTrigger") | 1 << LayerMask.NameToLayer("Gun") | 1 << LayerMask.NameToLayer("Ignore Raycast"));
            StartCoroutine(FindRickPoints());
        }
    }

    private void DeadpoolHeal()
    {
        health.AddHealth(GlobalController.instance.gameSettings.specials.hpToHeal);
    }

    internal void WonderWomanShield()
    {
        if (specialType != SpecialType.WonderWoman)
            return;

        damageCounter++;
        // Example: with a hitsToBlock of 3, the third call spawns a shield and sets the counter
        // back to zero.
        if (damageCounter >= GlobalController.instance.gameSettings.specials.hitsToBlock)
        {
            damageCounter = 0;
            GameObject shield = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.specials.wwShield, default(Vector3), default(Quaternion));
            shield.transform.position = health.deathEffect.transform.position;
            shield.transform.rotation = transform.rotation;
            // Parenting the shield to the character makes it follow the character.
            shield.transform.SetParent(transform);
            wwShield = shield.GetComponent<WonderShield>();
            shield.SetActive(true);
        }
    }

    internal void WitcherShield()
    {
        if (specialType != SpecialType.Witcher)
            return;

        // A new shield is taken only when there is none yet or the current one's collider is
        // disabled. A working shield is left as it is.
        if (witcherShield == null || !witcherShield.col.enabled)
        {
            GameObject shield = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.specials.witcherShieldPrefab, default(Vector3), default(Quaternion));
            shield.transform.position = health.deathEffect.transform.position;
            shield.transform.rotation = transform.rotation;
            shield.transform.SetParent(transform);
            witcherShield = shield.GetComponent<WitcherShield>();
            shield.SetActive(true);
        }
    }

    internal void AquaMan(float damageTaken, out float damage)
    {
        // The damage goes through unchanged unless Aquaman's shield object exists and is active.
        damage = damageTaken;

        if (specialType == SpecialType.Aquaman && aquaShield != null && aquaShield.activeSelf)
        {
            if (aquaManShieldHealth > 0f && health.alive)
            {
                // Example: with a shieldAbsorb of 40 and 50 damage, the shield loses 20 points and
                // the character takes 30. On the last hit the shield points can drop below zero.
                aquaManShieldHealth -= damage * GlobalController.instance.gameSettings.specials.shieldAbsorb / 100f;
                damage = damage - damage * GlobalController.instance.gameSettings.specials.shieldAbsorb / 100f;

                GameObject hit = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.specials.shieldHit, default(Vector3), default(Quaternion));
                hit.transform.rotation = transform.rotation;
                hit.transform.position = health.deathEffect.transform.position;
                hit.SetActive(true);
            }

            // The shield is checked even when the character is dead, so a spent shield's particles
            // always stop.
            if (aquaManShieldHealth <= 0f)
                DisableWaterShield();
        }
    }

    internal void SetAquaManShield()
    {
        aquaManShieldHealth = GlobalController.instance.gameSettings.specials.shieldHealth;
        aquaShield = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.specials.shield, default(Vector3), default(Quaternion));
        aquaShield.transform.position = health.deathEffect.transform.position;
        aquaShield.transform.rotation = transform.rotation;
        aquaShield.transform.SetParent(transform);
        aquaShield.SetActive(true);
    }

    internal void DisableWaterShield()
    {
        // Only the particle system stops. Absorption has already ended, because the shield points
        // are zero or below.
        if (aquaShield != null && aquaShield.activeSelf)
            aquaShield.GetComponentInChildren<ParticleSystem>().Stop();
    }

    internal void RickTeleport()
    {
        // Because && binds tighter than ||, this returns for non-Rick characters and for clients
        // online that do not own the character. Other clients get the move through the RPC.
        if (specialType != SpecialType.Rick || PhotonNetwork.IsConnected && !health.photonView.IsMine)
            return;

        // Max-value marker meaning no clear spot was found. If it stays, nothing happens.
        Vector2 freePosition = new Vector2(float.MaxValue, float.MaxValue);
        for (int i = 0; i < rickPositions.Count; i++)
        {
            // Each stored point is checked again with the same box FindRickPoints used, because a
            // spot that was clear when sampled may be taken now.
            if (Physics2D.OverlapBox(rickPositions[i] - new Vector2(0f, 1f), new Vector2(5f, 7f), 0f, rickLayermask) == null)
            {
                freePosition = rickPositions[i];
                break;
            }
        }

        if (freePosition != new Vector2(float.MaxValue, float.MaxValue))
        {
            // RpcTarget.All includes the sender, so the owner also moves through the RPC.
            if (PhotonNetwork.IsConnected)
                health.photonView.RPC("Teleport", RpcTarget.All, freePosition);
            else
                Teleport(freePosition);
        }
    }

    /// <summary>
    /// Finds the world-space box around the levelBounds polygon and shrinks it by margins. It then
    /// tries random points until seven clear ones are stored. Each retry waits one frame. A point
    /// still blocked after cyclesToCheck retries is dropped and a new one is drawn.
    /// </summary>
    private IEnumerator FindRickPoints()
    {
        if (specialType != SpecialType.Rick || PhotonNetwork.IsConnected && !health.photonView.IsMine)
            yield break;

        if (levelBounds == null)
            levelBounds = GameObject.FindGameObjectWithTag("levelBounds").GetComponent<PolygonCollider2D>();

        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;

        foreach (Vector2 point in levelBounds.points)
        {
            // Polygon points are local to the collider's transform, so each is turned into a world
            // point before the box is measured.
            Vector2 worldPoint = levelBounds.transform.TransformPoint(point);

            if (worldPoint.x < minX)
                minX = worldPoint.x;
            if (worldPoint.x > maxX)
                maxX = worldPoint.x;
            if (worldPoint.y < minY)
                minY = worldPoint.y;
            if (worldPoint.y > maxY)
                maxY = worldPoint.y;
        }

        // Example: a polygon spanning y from 0 to 50 gives a sampling range of 10 to 45.
        maxY -= 5f;
        minY += 10f;
        maxX -= 5f;
        minX += 5f;

        while (rickPositions.Count < 7)
        {
            int cycles = 0;
            Vector2 newPosition = new Vector2(Random.Range(minX, maxX), Random.Range(minY, maxY));
            Collider2D overCol = Physics2D.OverlapBox(newPosition - new Vector2(0f, 1f), new Vector2(5f, 7f), 0f, rickLayermask);

            while (overCol != null)
            {
                cycles++;
                if (cycles > GlobalController.instance.gameSettings.specials.cyclesToCheck)
                    break;

                newPosition = new Vector2(Random.Range(minX, maxX), Random.Range(minY, maxY));
                overCol = Physics2D.OverlapBox(newPosition - new Vector2(0f, 1f), new Vector2(5f, 7f), 0f, rickLayermask);
                yield return null;
            }

            // A break leaves cycles at cyclesToCheck + 1, so the last blocked point is not stored.
            if (cycles <= GlobalController.instance.gameSettings.specials.cyclesToCheck)
                rickPositions.Add(newPosition);

            yield return null;
        }
    }

    /// <summary>
    /// The attribute lets photonView.RPC call this method by name on every client.
    /// </summary>
    [PunRPC]
    private void Teleport(Vector2 newPos)
    {
        StartCoroutine(_Teleport(newPos));
    }

    /// <summary>
    /// Freezes the chest body and slides it over rickMoveTime seconds to a portal effect 2.3 units
    /// to the right. It then moves the whole object to the target and gives control back to
    /// physics. Player input stays off the whole time.
    /// </summary>
    private IEnumerator _Teleport(Vector2 newPos)
    {
        isRickTeleporting = true;
        rickTeleported = true;

        GameObject effect = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.specials.teleport, default(Vector3), default(Quaternion));
        effect.transform.position = health.deathEffect.transform.position + new Vector3(2.3f, 0f, 0f);
        effect.SetActive(true);

        // The velocities are cleared and the body is made kinematic so physics does not fight the
        // scripted slide.
        health.ChestRb().velocity = Vector2.zero;
        health.ChestRb().angularVelocity = 0f;
        health.ChestRb().isKinematic = true;

        if (health.current.type == CharacterType.Player)
            health.pl.inputManager.disableControls = true;

        Vector3 thisPos = health.ChestRb().position;
        float time = 0f;
        while (time < 1f)
        {
            // Uses scaled time: with a rickMoveTime of 0.5, the slide takes about half a second at
            // normal speed.
            time += Time.deltaTime / GlobalController.instance.gameSettings.specials.rickMoveTime;
            health.ChestRb().position = Vector3.Lerp(thisPos, effect.transform.position, time);
            yield return null;
        }

        effect.GetComponent<ParticleSystem>().Stop();

        GameObject explosion = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.specials.portalExpl, default(Vector3), default(Quaternion));
        explosion.transform.position = effect.transform.position;
        explosion.SetActive(true);

        // The root object jumps to the target. The gun has its own Rigidbody2D, so it is moved
        // separately below.
        transform.position = newPos;
        transform.rotation = Quaternion.identity;

        if (health.current.type == CharacterType.Player)
        {
            if (health.pl.gunPos.gunRB != null)
                health.pl.gunPos.gunRB.position = newPos;
        }
        else if (health.bot.gunPos.gunRB != null)
        {
            health.bot.gunPos.gunRB.position = newPos;
        }

        // Physics is switched back on only after every body has been moved to the target.
        health.ChestRb().isKinematic = false;

        if (health.current.type == CharacterType.Player)
            health.pl.inputManager.disableControls = false;

        isRickTeleporting = false;
    }
}
