/*
 * Builds one fighter ragdoll with 40 health under a tutorial HUD and fires bullet collisions at
 * its arm collider. The checks cover the damage taken, the exemption for the fighter who fired,
 * and a death impulse that happens only once. The constructor resets the engine and installs the
 * global settings and an audio manager before Engine.Build creates the fighter. Bullet makes a gun
 * impact, and Hit sends that impact a collision against the arm, then steps once so the hit takes
 * effect.
 */
using Managers;
using Person;
using Photon.Pun;
using Ragdoll.Targets;
using UnityEngine;
using Xunit;

public class FightTests
{
    /// <summary>
    /// The root and the arm sit on this layer, and bodyLayerMask is built from the same number, so
    /// the mask and the layer always agree.
    /// </summary>
    const int BodyLayer = 8;

    Player fighter;
    Rigidbody2D chest;
    Collider2D chestCollider;

    public FightTests()
    {
        Engine.Reset();
        var settings = ScriptableObject.CreateInstance<LevelSettings>();
        settings.layerMask = new LayerSetup { bodyLayer = BodyLayer, bodyLayerMask = 1 << BodyLayer, shieldLayer = 9 };
        var global = new GameObject("Global");
        // The object is inactive, so the added GlobalController runs no Awake; the test only sets
        // its static instance and its settings.
        global.SetActive(false);
        GlobalController.instance = global.AddComponent<GlobalController>();
        GlobalController.instance.gameSettings = settings;
        new GameObject("Audio").AddComponent<AudioManager>();

        // The HUD of a tutorial level: there the body stays whole after death.
        var hud = new GameObject("HUD");
        hud.SetActive(false);
        var hm = hud.AddComponent<HealthDamageManager>();
        hm.tutorial = true;

        Engine.Build(() =>
        {
            var root = new GameObject("Fighter") { layer = BodyLayer };
            root.AddComponent<PhotonView>();
            var target = root.AddComponent<Target>();
            target.type = CharacterType.Player;
            chest = root.AddComponent<Rigidbody2D>();
            var part = new GameObject("Arm") { layer = BodyLayer };
            part.transform.SetParent(root.transform);
            part.AddComponent<Rigidbody2D>();
            chestCollider = part.AddComponent<BoxCollider2D>();

            fighter = root.AddComponent<Player>();
            fighter.current = target;
            fighter.health = 40;
            // Only the chest body is given to the balance properties; the death impulse that
            // AFighterAtZeroDiesOnce checks appears as this Rigidbody2D's velocity.
            fighter.iBalance = new Player.IBalanceProperties { chestRb = chest };
            // Legs get an empty spring-joint array rather than null.
            fighter.iMove = new Player.IMoveProperties { legsSJ = new SpringJoint2D[0] };
            fighter.inputManager = root.AddComponent<Managers.InputManager>();
            fighter.gunPos = root.AddComponent<GunPosition>();
            fighter.hm = hm;
            // No touch controls in a test: the fighter stands still and only takes hits.
            fighter.enabled = false;
            fighter.inputManager.enabled = false;
            fighter.gunPos.enabled = false;
        });
    }

    static CollisionEffectsController Bullet(float damage)
    {
        var impact = ScriptableObject.CreateInstance<ImpactEffectsList>();
        impact.damagebleType = DamagebleType.Gun;
        impact.playAudio = false;
        impact.damage = damage;
        impact.deathForce = 100;
        var go = new GameObject("Bullet");
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        // The object is inactive while the controller is added, so effectsList is already set when
        // activation runs the controller's Awake and OnEnable.
        go.SetActive(false);
        var bullet = go.AddComponent<CollisionEffectsController>();
        bullet.effectsList = impact;
        go.SetActive(true);
        return bullet;
    }

    void Hit(CollisionEffectsController bullet)
    {
        // The contact lies 0.5 to the left of the chest with a leftward normal; the death test
        // expects the chest to be pushed the other way, to positive x.
        var contact = new ContactPoint2D(chest.position + Vector2.left * 0.5f, Vector2.left);
        // The collision is delivered to the bullet, not to the fighter; the tests show its damage
        // landing on the Player that owns chestCollider.
        bullet.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(chestCollider, bullet.col, contact));
        Engine.Step();
    }

    [Fact]
    public void ABulletTakesItsDamageOffTheFighterHit()
    {
        Hit(Bullet(15));

        // 40 − 15 = 25, and the chest velocity stays zero because a fighter who survives gets no
        // push.
        Assert.Equal(25f, fighter.health);
        Assert.True(fighter.Alive());
        Assert.Equal(Vector2.zero, chest.velocity);
    }

    [Fact]
    public void ABulletSparesTheFighterWhoFiredIt()
    {
        var bullet = Bullet(15);
        // shootedUnit is the fighter's own Target, so the hit does nothing and health stays at 40.
        bullet.shootedUnit = fighter.current;
        Hit(bullet);

        Assert.Equal(40f, fighter.health);
    }

    [Fact]
    public void AFighterAtZeroDiesOnce()
    {
        Hit(Bullet(30));
        Hit(Bullet(30));
        // 40 − 30 − 30 = −20, so health goes below zero and is not clamped.
        Assert.Equal(-20f, fighter.health);
        Assert.False(fighter.Alive());
        Assert.False(fighter.inputManager.enabled);
        // The death impulse pushes the chest away from the hit, once.
        Vector2 pushed = chest.velocity;
        Assert.True(pushed.x > 0);

        // A third bullet on the dead fighter leaves the chest velocity exactly as it was saved.
        Hit(Bullet(30));
        Assert.Equal(pushed, chest.velocity);
    }
}
