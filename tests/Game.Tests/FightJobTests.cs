/*
 * Builds fighters, guns, pickups and the match HUD in an Engine scene, then checks movement,
 * shooting, damage and death, melee, boosts, shields, hero specials, spawners and the object pool.
 * The constructor clears the static event tables, loads the shipped LevelSettings onto this file's
 * layers, and builds the pool, HUD and floor; each test adds its own objects with Engine.Build and
 * moves time with Engine.Step or Engine.Run. MakeRig assembles the shared body, and MakePlayer and
 * MakeBot put a controller on top. Hit, Shot and SendMessage deliver collisions and triggers
 * directly, without waiting for physics to produce them. Numbers reads the damage and heal labels
 * copied from the pooled Number prefab.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ArtificialIntelligence;
using ArtificialIntelligence.Events;
using Managers;
using Person;
using Photon.Pun;
using Ragdoll.Boosts;
using Ragdoll.HealthSystem;
using Ragdoll.Targets;
using Ragdoll.Upgrades;
using SOLID.Effects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The fighting jobs of a level: a player (and a bot) built as their prefabs are, on a floor, with the match HUD,
// the object pool and the global settings the scene holds.
public class FightJobTests
{
    /// <summary>
    /// Bodies use layers 8 and 9, the floor 10, shields 11, and bullets 12 and 13; the LayerSetup
    /// in the constructor maps these into the settings.
    /// </summary>
    const int Body = 8, Enemy = 9, Walk = 10, ShieldLayer = 11, PlayerBullet = 12, EnemyBullet = 13;

    readonly LevelSettings settings;
    ObjectPooler pool;
    HealthDamageManager hud;
    /// <summary>
    /// Filled by BulletPrefab and given by reference to the pool's private BulletsToPool field, so
    /// bullets registered later in a test land in the list the pool holds.
    /// </summary>
    readonly List<BulletsPoolItem> bulletPool = new List<BulletsPoolItem>();
    readonly GameObject number;

    public FightJobTests()
    {
        // xUnit makes a new instance for every test, so this reset and rebuild run before each
        // one.
        Engine.Reset();
        Engine.AddScene("Level");
        // The Messenger table, and every static non-public field of EventManager, are emptied so
        // that listeners from earlier tests cannot fire.
        Messenger.eventTable.Clear();
        foreach (var f in typeof(EventManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) f.SetValue(null, null);
        // The settings the boot ships (specials, punch and gun-drop forces), on this scene's layers.
        settings = Boot.LoadSettings(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data"));
        // Mask fields take bit-shifted layers, while the single-layer fields take plain layer
        // numbers.
        settings.layerMask = new LayerSetup
        {
            walkableLayer = 1 << Walk, bodyLayerMask = (1 << Body) | (1 << Enemy), bodyLayer = Body, enemyBodyLayer = Enemy,
            secondBodyLayer = 20, secondEnemyBodyLayer = 21, playerBulletLayer = PlayerBullet, enemyBulletLayer = EnemyBullet,
            secondPlayerBulletLayer = 22, secondEnemyBulletLayer = 23, shieldLayer = ShieldLayer,
        };
        number = Prefab("Number");
        // One Number prefab with a HealingNumbers and a Text serves as both the damage and the
        // heal effect; Numbers reads its copies' texts.
        Set(number.AddComponent<HealingNumbers>(), "number", number.AddComponent<Text>());
        settings.damageEffect = settings.healEffect = number;
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        UpgradesData.Instance = ScriptableObject.CreateInstance<UpgradesData>();
        var global = new GameObject("Global");
        // The object stays inactive, so Unity runs neither Awake nor Start on the GlobalController
        // added to it; the static instance is assigned by hand.
        global.SetActive(false);
        GlobalController.instance = global.AddComponent<GlobalController>();
        GlobalController.instance.gameSettings = settings;
        GlobalController.instance.screenshot = new GameObject("Screenshot").AddComponent<Screenshot>();
        new GameObject("Audio").AddComponent<AudioManager>();
        new GameObject("Stats").AddComponent<PlayFabStats>();
        Engine.Build(() =>
        {
            pool = new GameObject("Pool").AddComponent<ObjectPooler>();
            pool.itemsToPool = new List<ObjectPoolItem>();
            Set(pool, "BulletsToPool", bulletPool);
            // Registered with no copies made ahead and willGrow set, so copies are made when
            // needed.
            Pool(number);
            hud = new GameObject("HUD").AddComponent<HealthDamageManager>();
            hud.leftHealth = HealthBar();
            hud.rightHealths = new List<HealthUI> { HealthBar(), HealthBar() };
            hud.VipFrameLeft = new GameObject().AddComponent<Image>();
            hud.healthUpdateSpeed = 60;
            var floor = new GameObject("Floor") { layer = Walk };
            // The floor is centred at y −1 and is 1 high, so its top is at −0.5, just under the
            // rigs' legs at −0.2.
            floor.transform.position = new Vector3(0, -1);
            floor.AddComponent<BoxCollider2D>().size = new Vector2(100, 1);
        });
    }

    // ---- building ----

    static void Set(object o, string field, object value)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Walks up from the runtime type and sets the first field found by that name. If no
            // class declares it, the search ends by throwing MissingFieldException.
            if (f != null) { f.SetValue(o, value); return; }
        }
        throw new System.MissingFieldException(field);
    }

    static GameObject Prefab(string name, int layer = 0)
    {
        var go = Engine.Prefab(name);
        go.layer = layer;
        return go;
    }

    GameObject Pool(GameObject prefab, int amount = 0)
    {
        // willGrow lets the pool make more copies than pooledAmount, so an amount of 0 still hands
        // out objects.
        pool.itemsToPool.Add(new ObjectPoolItem { pooledObject = prefab, pooledAmount = amount, willGrow = true });
        return prefab;
    }

    static HealthUI HealthBar()
    {
        Image Img() => new GameObject().AddComponent<Image>();
        // Every bar part is a separate object so that the fill and hp text of each bar can be
        // checked on their own.
        return new HealthUI { fillImage = Img(), fillGBImage = Img(), healthIcon = Img(), win1Icon = Img(), win2Icon = Img(), hp = new GameObject().AddComponent<Text>() };
    }

    static GameObject Part(string name, Transform parent, int layer, Vector2 at, GameObject go = null)
    {
        // When a prefab is passed in, the body parts go onto it instead of a new object.
        go = go ?? new GameObject(name);
        go.layer = layer;
        go.transform.SetParent(parent);
        go.transform.position = at;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        return go;
    }

    // A ragdoll: the chest at the root, two arms (the left one holds one-hand guns), two legs, a mark and the
    // death particles; GunPosition and InputManager on the root.
    class Rig
    {
        internal GameObject root, armL, armR, legL, legR, deathFx;
        internal Rigidbody2D chest;
        internal SpriteRenderer sprite;
        internal Target target;
        internal GunPosition gp;
        internal InputManager input;
        internal HingeJoint2D[] elbows, knees;
    }

    static Rig MakeRig(string name, float x, int layer, CharacterType type, bool prefab = false)
    {
        var r = new Rig();
        // The root is the chest, at (x, 0.5). Arms sit ±0.5 to the side and legs ±0.2 apart, 0.7
        // lower.
        r.root = Part(name, null, layer, new Vector2(x, 0.5f), prefab ? Engine.Prefab(name) : null);
        r.root.tag = "Player";
        r.chest = r.root.GetComponent<Rigidbody2D>();
        r.root.AddComponent<PhotonView>();
        r.target = r.root.AddComponent<Target>();
        r.target.type = type;
        r.root.AddComponent<BoostCounter>();
        r.armL = Part(name + "ArmL", r.root.transform, layer, new Vector2(x - 0.5f, 0.5f));
        r.armR = Part(name + "ArmR", r.root.transform, layer, new Vector2(x + 0.5f, 0.5f));
        r.legL = Part(name + "LegL", r.root.transform, layer, new Vector2(x - 0.2f, -0.2f));
        r.legR = Part(name + "LegR", r.root.transform, layer, new Vector2(x + 0.2f, -0.2f));
        // Elbow and knee hinges are kept so the death test can check that every joint is switched
        // off.
        r.elbows = new[] { r.armL.AddComponent<HingeJoint2D>(), r.armR.AddComponent<HingeJoint2D>() };
        r.knees = new[] { r.legL.AddComponent<HingeJoint2D>(), r.legR.AddComponent<HingeJoint2D>() };
        foreach (var leg in new[] { r.legL, r.legR }) { leg.AddComponent<SpringJoint2D>(); leg.AddComponent<ChildCollision>(); }
        r.sprite = new GameObject(name + "Sprite").AddComponent<SpriteRenderer>();
        r.sprite.transform.SetParent(r.root.transform);
        r.deathFx = new GameObject(name + "Death");
        r.deathFx.transform.SetParent(r.root.transform);
        r.deathFx.AddComponent<ParticleSystem>();
        var mark = new GameObject(name + "Mark");
        mark.transform.SetParent(r.root.transform);
        mark.AddComponent<SpriteRenderer>();
        mark.AddComponent<Mark>().target = r.root.transform;
        r.input = r.root.AddComponent<InputManager>();
        r.gp = r.root.AddComponent<GunPosition>();
        r.gp.type = type;
        r.gp.inputManager = r.input;
        r.gp.chest = r.chest;
        r.gp.leftArm = r.armL.AddComponent<DistanceJoint2D>();
        r.gp.rightArm = r.armR.AddComponent<DistanceJoint2D>();
        // The shooting arm is the left one, which holds one-hand guns.
        r.gp.shootingArm = r.armL.GetComponent<Rigidbody2D>();
        r.gp.oneHandDefaultPos = new Vector2(0.5f, 0.2f);
        return r;
    }

    static Player MakePlayer(string name = "Hero", float x = 0, int layer = Body, SpecialType special = SpecialType.none, bool prefab = false)
    {
        var r = MakeRig(name, x, layer, CharacterType.Player, prefab);
        var p = r.root.AddComponent<Player>();
        p.current = r.target;
        p.gunPos = r.gp;
        p.inputManager = r.input;
        p.deathEffect = r.deathFx;
        p.legs = new Person.Helpers.LegsAnimation { leftLeg = r.legL.GetComponent<Rigidbody2D>(), rightLeg = r.legR.GetComponent<Rigidbody2D>() };
        // Settings the controller needs to keep the chest upright at its desired height.
        p.iBalance = new Player.IBalanceProperties { chestRb = r.chest, desiredHeight = 2, downUpRightForce = 20, standUpRightForce = 20, midAirUpRightForce = 20 };
        p.iAnimation = new Player.IAnimationProperties
        {
            spritesToFlip = new[] { r.sprite }, transformToFlip = new Transform[0], springManager = new UnityChan.SpringManager[0],
            elbowJoints = r.elbows, kneeJoints = r.knees, elbowFlipMin = -90, kneeFlipMin = -60,
        };
        p.iMove = new Player.IMoveProperties
        {
            legsSJ = new[] { r.legL.GetComponent<SpringJoint2D>(), r.legR.GetComponent<SpringJoint2D>() },
            horSpeed = 50, maxVelX = 10, jumpForce = 8, stopVel = 0.5f, sideJumpVel = 5,
        };
        // SpecialsCon is added only for a real special, so plain fighters carry none.
        if (special != SpecialType.none)
            r.root.AddComponent<SpecialsCon>().specialType = special;
        return p;
    }

    static Bot MakeBot(string name = "Bot", float x = 3, int layer = Enemy, SpecialType special = SpecialType.none)
    {
        var r = MakeRig(name, x, layer, CharacterType.Bot);
        var b = r.root.AddComponent<Bot>();
        b.current = r.target;
        b.gunPos = r.gp;
        b.deathEffect = r.deathFx;
        b.legs = new Person.Helpers.LegsAnimation { leftLeg = r.legL.GetComponent<Rigidbody2D>(), rightLeg = r.legR.GetComponent<Rigidbody2D>() };
        b.iBalance = new Bot.IBalanceProperties { chestRb = r.chest };
        b.iAnimation = new Bot.IAnimationProperties { spritesToFlip = new[] { r.sprite }, transformToFlip = new Transform[0], springManager = new UnityChan.SpringManager[0], elbowJoints = r.elbows, kneeJoints = r.knees };
        // iMove goes through Set, while the other properties are plain field assignments.
        // OnValidate is called by hand so that the bot's derived settings are filled before the
        // build.
        Set(b, "iMove", new Bot.IMoveProperties { legsSJ = new[] { r.legL.GetComponent<SpringJoint2D>(), r.legR.GetComponent<SpringJoint2D>() } });
        b.OnValidate();
        // Its brain is another job's: here the bot only stands, holds and takes hits.
        b.commander = r.root.AddComponent<ArtificialIntelligence.Commands.MainCommander>();
        // The commander is present but disabled, so the bot never moves or shoots by itself.
        b.commander.enabled = false;
        if (special != SpecialType.none)
            r.root.AddComponent<SpecialsCon>().specialType = special;
        return b;
    }

    static Collision2D Contact(Collider2D hit, Collider2D by, Vector2 point, Vector2 normal) => new Collision2D(hit, by, new ContactPoint2D(point, normal));

    static PointerEventData Pointer(Vector2 at) => new PointerEventData(null) { position = at };

    static LeftJoystick Stick(string name)
    {
        // A joystick is an Image with a knob Image under it, wired into the private
        // joystickKnobImage field.
        var stick = new GameObject(name).AddComponent<Image>().gameObject.AddComponent<LeftJoystick>();
        var knob = new GameObject(name + "Knob").AddComponent<Image>();
        knob.transform.SetParent(stick.transform);
        Set(stick, "joystickKnobImage", knob);
        stick.joystickStaysInFixedPosition = true;
        return stick;
    }

    InputSelector selector;
    DualJoystickTouchContoller dual;

    // The touch controls of a level: the two-joystick set and the joystick-and-buttons set.
    void Controls()
    {
        // Both control sets are always built; the ControlsType saved in the settings decides which
        // one drives the fighter.
        dual = new GameObject("Dual").AddComponent<DualJoystickTouchContoller>();
        dual.leftJoystick = Stick("DualLeft");
        dual.rightJoystick = Stick("DualRight");
        dual.jumpButton = new GameObject("Jump").AddComponent<TouchButton>();
        selector = new GameObject("Selector").AddComponent<InputSelector>();
        selector.panels = new GameObject[0];
        selector.leftJoystick = Stick("Left");
        selector.rightSideButton = new GameObject("RightSide").AddComponent<TouchButton>();
        selector.sideJump = new GameObject("SideJump").AddComponent<TouchButton>();
        selector.sideFire = new GameObject("SideFire").AddComponent<TouchButton>();
    }

    /// <summary>
    /// Audio is off, and deathForce 100 is the push a killing hit gives.
    /// </summary>
    static ImpactEffectsList Impact(float damage, DamagebleType type = DamagebleType.Gun)
    {
        var impact = ScriptableObject.CreateInstance<ImpactEffectsList>();
        impact.damagebleType = type;
        impact.playAudio = false;
        impact.damage = damage;
        impact.deathForce = 100;
        return impact;
    }

    // A pooled bullet: the prefab is registered with the pool, which makes its copies.
    CollisionEffectsController BulletPrefab(float damage, int amount = 1, string name = "Bullet")
    {
        // The prefab is only registered; the pool makes the active copies that Flying finds.
        var go = Prefab(name);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().radius = 0.1f;
        var bullet = go.AddComponent<CollisionEffectsController>();
        bullet.effectsList = Impact(damage);
        bulletPool.Add(new BulletsPoolItem { pooledBullet = bullet, pooledAmount = amount, willGrow = true });
        return bullet;
    }

    /// <summary>
    /// Speed 20, one shot every 0.1 s, and a 0.05 s wind-up before the first shot.
    /// </summary>
    static GunObject Asset(CollisionEffectsController bullet, GunObject.type shootType = GunObject.type.noCooldown)
    {
        var asset = ScriptableObject.CreateInstance<GunObject>();
        asset.bullet = bullet;
        asset.shootType = shootType;
        asset.weaponType = WeaponType.Pistol;
        asset.bulletSpeed = 20;
        asset.fireRate = 0.1f;
        asset.shootDelayTime = 0.05f;
        return asset;
    }

    // A gun lying in the level: a trigger to be touched, a joint to hold it by and its not-taken sparkle.
    static GunController MakeGun(GunObject asset, Vector2 at, string name = "Pistol", bool prefab = false)
    {
        // The joint is disabled until a fighter takes the gun. The trigger collider is what a
        // touch reaches, and the sparkle shows while the gun is untaken.
        var go = prefab ? Engine.Prefab(name) : new GameObject(name);
        go.transform.position = at;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<PhotonView>();
        go.AddComponent<SpringJoint2D>().enabled = false;
        var sparkle = new GameObject(name + "Sparkle");
        sparkle.transform.SetParent(go.transform);
        var muzzle = new GameObject(name + "Muzzle");
        muzzle.transform.SetParent(go.transform);
        // The muzzle is 0.5 along the gun, so shots start there.
        muzzle.transform.localPosition = new Vector3(0.5f, 0);
        var gun = go.AddComponent<GunController>();
        gun.asset = asset;
        gun.shootPoint = muzzle.transform;
        gun.notTakenEffect = sparkle.AddComponent<ParticleSystem>();
        return gun;
    }

    /// <summary>
    /// Must be empty before anything fires, so the prefabs themselves are not counted.
    /// </summary>
    List<CollisionEffectsController> Flying() => Object.FindObjectsOfType<CollisionEffectsController>().ToList();

    static void NoErrors() => Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));

    // ---- Move and jump ----

    [Theory]
    [InlineData(InputType.twoJoysticks)]
    [InlineData(InputType.floatJoysticks)]
    [InlineData(InputType.moveAndShoot)]
    [InlineData(InputType.joyAndButs)]
    public void ThePlayerWalksFacesAndJumpsInEachControlScheme(InputType scheme)
    {
        // ControlsType is set before the build so that the controls read the chosen scheme from
        // their first frame.
        PlayerGlobalSettings.Instance.ControlsType = (int)scheme;
        Player hero = null;
        Engine.Build(() =>
        {
            Controls();
            hero = MakePlayer();
        });
        Engine.Step();
        // The two-joystick schemes, whose enum values go up to floatJoysticks, move with the dual
        // controller's left stick; the others move with the selector's.
        var move = scheme <= InputType.floatJoysticks ? dual.leftJoystick : selector.leftJoystick;

        // A press 40 px to the left must read as movement (−0.8, 0), i.e. 40 of a 50 px reach. The
        // fighter faces left and its chest moves left.
        move.OnPointerDown(Pointer(new Vector2(-40, 0)));
        Engine.Run(0.2f);

        Assert.True(hero.flip);
        Assert.True(hero.iAnimation.spritesToFlip[0].flipX);
        Assert.True(hero.iBalance.chestRb.velocity.x < 0);
        Assert.Equal(new Vector2(-0.8f, 0), hero.inputManager.GetJoystickMovement());

        // Each scheme jumps its own way: dragging the floating stick upward, the right-side
        // button, the side-jump button, or the Space key.
        if (scheme == InputType.floatJoysticks) move.OnDrag(Pointer(new Vector2(-10, 40)));
        else if (scheme == InputType.moveAndShoot) selector.rightSideButton.OnPointerDown(Pointer(default));
        else if (scheme == InputType.joyAndButs) selector.sideJump.OnPointerDown(Pointer(default));
        else Engine.PressKey(KeyCode.Space);
        Engine.Run(0.1f);

        // The vertical speed equals jumpForce 8, checked to one decimal place.
        Assert.Equal(8f, hero.iBalance.chestRb.velocity.y, 1);
        NoErrors();
    }

    // ---- Guns ----

    Player HeroWithGun(GunObject asset, out GunController gun)
    {
        Player hero = null;
        GunController g = null;
        Engine.Build(() =>
        {
            Controls();
            hero = MakePlayer();
            g = MakeGun(asset, new Vector2(0.5f, 0.5f));
        });
        Engine.Step();
        // The chest's collider touches the gun's trigger, as if the fighter walked into it.
        g.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        gun = g;
        return hero;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TouchingAGunPutsItInTheFightersHands(bool online)
    {
        var asset = Asset(BulletPrefab(10));
        Player hero = null;
        GunController gun = null;
        if (online)
        {
            // The online case connects and opens a room first, and registers the hero prefab so
            // that PhotonNetwork.Instantiate can find it by name.
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            PhotonNetwork.CreateRoom("duel");
            Engine.Step();
            Engine.AddResource("Hero", MakePlayer(prefab: true).gameObject);
        }
        Engine.Build(() =>
        {
            Controls();
            if (!online) hero = MakePlayer();
            gun = MakeGun(asset, new Vector2(1, 0.5f));
        });
        // The online hero is made by Photon after the scene is built, not inside the build.
        if (online) hero = PhotonNetwork.Instantiate("Hero", Vector3.zero, Quaternion.identity).GetComponent<Player>();
        Engine.Step();

        // A limb of the fighter touches the gun.
        gun.gameObject.SendMessage("OnTriggerEnter2D", hero.gunPos.leftArm.GetComponent<Collider2D>());
        Engine.Step();

        Assert.True(hero.gunPos.hasGun);
        // Taking a gun ties its spring joint to the chest, turns off its gravity, enables the
        // arm's joint, and counts one takeGun statistic.
        Assert.Same(gun.rb, hero.gunPos.gunRB);
        var joint = gun.GetComponent<SpringJoint2D>();
        Assert.True(joint.enabled);
        Assert.Same(hero.iBalance.chestRb, joint.connectedBody);
        Assert.Equal(0f, gun.rb.gravityScale);
        Assert.True(hero.gunPos.leftArm.enabled);
        Assert.Equal(1, PlayFabStats.instance.GetStatistic(StatName.takeGun));
        NoErrors();
    }

    // A shotgun fires one burst of pellets each shot; a laser gun fires shotsToCooldown shots and then cools down.
    [Theory]
    [InlineData(GunObject.type.noCooldown, 3, 0.25f, 3)]
    [InlineData(GunObject.type.hasCooldown, 1, 0.05f, 2)]
    public void AnAimedGunFiresPooledBulletsAfterItsWindUp(GunObject.type shootType, int burst, float fireRate, int shotsBeforeRest)
    {
        // Rows: noCooldown with a burst of 3 and fireRate 0.25 fires one burst, 3 pellets, within
        // 0.2 s. hasCooldown with single shots every 0.05 s fires 2 and then, since
        // shotsToCooldown is 2, must rest for cooldownTime 1 s with canShoot false.
        var asset = Asset(BulletPrefab(10), shootType);
        asset.burstAmount = burst;
        asset.fireRate = fireRate;
        asset.shotsToCooldown = 2;
        asset.cooldownTime = 1;
        asset.halfSpreadAngle = 10;
        var upgrade = UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, true);
        // The pistol upgrade adds 5 damage to each bullet, and its Distance of 10 raises the speed
        // from 20 to the 30 checked below.
        upgrade.Damage = 5;
        upgrade.Distance = 10;
        var hero = HeroWithGun(asset, out var gun);

        // The right stick aims up and to the right; the gun turns to it.
        dual.rightJoystick.OnPointerDown(Pointer(new Vector2(30, 30)));
        Engine.Step();
        // A stick press at (30, 30) turns the gun to 45°.
        Assert.Equal(45f, gun.transform.eulerAngles.z, 1);
        // Nothing flies after the first frame, because the 0.05 s wind-up has not yet passed.
        Assert.Empty(Flying());

        Engine.Run(0.2f);
        var bullets = Flying();
        Assert.Equal(shotsBeforeRest, bullets.Count);
        foreach (var b in bullets)
        {
            Assert.Equal(30f, b.rb.velocity.magnitude, 2);
            // Each bullet leaves within halfSpreadAngle, 10°, of the aim; the extra 0.01 allows
            // for rounding.
            Assert.InRange(Vector2.SignedAngle(new Vector2(1, 1), b.rb.velocity), -10.01f, 10.01f);
            Assert.Equal(5f, b.extraDamage);
            Assert.Equal(PlayerBullet, b.gameObject.layer);
            Assert.Same(hero.current, b.shootedUnit);
        }
        Assert.Equal(shootType == GunObject.type.noCooldown, gun.canShoot);

        // Letting go of the stick stops the fire.
        dual.rightJoystick.OnPointerUp(Pointer(default));
        // 1.5 s is past the 1 s cooldown: no new bullets appear, and the cooled-down gun can shoot
        // again.
        Engine.Run(1.5f);
        Assert.Equal(shotsBeforeRest, Flying().Count);
        Assert.True(gun.canShoot);
        NoErrors();
    }

    // In the joystick-and-buttons scheme the stick aims and the fire button shoots; elsewhere the stick alone.
    [Theory]
    [InlineData(InputType.joyAndButs, true, 1)]
    [InlineData(InputType.joyAndButs, false, 0)]
    [InlineData(InputType.moveAndShoot, false, 1)]
    public void TheFireButtonFiresInTheSchemeThatHasOne(InputType scheme, bool pressFire, int shots)
    {
        // Rows: with joystick and buttons, the stick aims and only the fire button shoots. With
        // move-and-shoot, the stick alone fires. fireRate 1 allows one shot within 0.2 s.
        PlayerGlobalSettings.Instance.ControlsType = (int)scheme;
        var asset = Asset(BulletPrefab(10));
        asset.fireRate = 1;
        HeroWithGun(asset, out _);

        selector.leftJoystick.OnPointerDown(Pointer(new Vector2(40, 0)));
        if (pressFire) selector.sideFire.OnPointerDown(Pointer(default));
        Engine.Run(0.2f);

        Assert.Equal(shots, Flying().Count);
        NoErrors();
    }

    static GameObject Wall(Vector2 at, Vector2 size)
    {
        // Walls go on the walkable layer, which both the line and the laser are set to hit.
        var wall = new GameObject("Wall") { layer = Walk };
        wall.transform.position = at;
        wall.AddComponent<BoxCollider2D>().size = size;
        return wall;
    }

    // A line gun's shot and a laser turret's beam reach to the first wall in their way, then fade and go.
    [Theory]
    [InlineData(4f)]
    [InlineData(9f)]
    public void LinesAndLasersDrawToTheFirstWall(float wallAt)
    {
        // The gun sits at x 0.5 with its muzzle 0.5 further, at x 1. The wall face is at wallAt,
        // so the line is wallAt − 1 long: 3 or 8.
        var linePrefab = BulletPrefab(10, name: "Line");
        linePrefab.gameObject.AddComponent<LineRenderer>();
        linePrefab.gameObject.AddComponent<EdgeCollider2D>();
        var drawer = linePrefab.gameObject.AddComponent<LineDrawer>();
        drawer.layersToHit = 1 << Walk;
        drawer.thinTime = 0.1f;
        var asset = Asset(linePrefab);
        asset.bulletType = GunObject.btype.line;

        var beamPrefab = BulletPrefab(10, name: "Beam");
        var laser = beamPrefab.gameObject.AddComponent<Ragdoll.Guns.Laser.LaserLine>();
        Set(laser, "line", beamPrefab.gameObject.AddComponent<LineRenderer>());
        laser.col = beamPrefab.gameObject.AddComponent<EdgeCollider2D>();
        Set(laser, "system", beamPrefab.gameObject.AddComponent<ParticleSystem>());
        Set(laser, "layersToHit", (LayerMask)(1 << Walk));
        Set(laser, "rayLenght", 50f);
        Set(laser, "maxSegmentLenght", 2f);
        Engine.Build(() =>
        {
            // The side wall is centred at wallAt + 0.5 with width 1, so its face is at wallAt. The
            // ceiling's underside is at wallAt + 10, which is wallAt above the turret at y 10.
            Wall(new Vector2(wallAt + 0.5f, 0), new Vector2(1, 100));
            Wall(new Vector2(0, wallAt + 10.5f), new Vector2(100, 1));
            var turret = new GameObject("Turret").AddComponent<Ragdoll.Guns.Laser.LaserTurret>();
            turret.transform.position = new Vector3(0, 10);
            Set(turret, "shootPoint", turret.transform);
            Set(turret, "bulletPrefab", beamPrefab);
            Set(turret, "timeRest", 1f);
            Set(turret, "timeShooting", 0.5f);
        });
        HeroWithGun(asset, out _);
        dual.rightJoystick.OnPointerDown(Pointer(new Vector2(40, 0)));
        Engine.Run(0.1f);

        var line = Flying().Single(b => b.ld != null).GetComponent<LineRenderer>();
        Assert.Equal(wallAt - 1, line.GetPosition(line.positionCount - 1).x, 3);
        // A line has one more point than it has segments; the segment count is the length divided
        // by maxSegmentLenght, rounded, and never less than 1.
        Assert.Equal(Mathf.Max(1, Mathf.RoundToInt((wallAt - 1) / drawer.maxSegmentLenght)) + 1, line.positionCount);
        dual.rightJoystick.OnPointerUp(Pointer(default));

        // The turret rests, then shoots its beam upwards to the ceiling for timeShooting.
        Engine.Run(1f);
        var beam = Flying().Single(b => b.GetComponent<Ragdoll.Guns.Laser.LaserLine>() != null);
        var beamLine = beam.GetComponent<LineRenderer>();
        Assert.Equal(wallAt, beamLine.GetPosition(beamLine.positionCount - 1).x, 3);
        Assert.True(beam.GetComponent<EdgeCollider2D>().enabled);
        // 0.6 s is past timeShooting of 0.5 s, so the beam is put away; the line shot has thinned
        // out over thinTime 0.1 s and gone as well.
        Engine.Run(0.6f);
        Assert.False(beam.gameObject.activeSelf);
        Assert.False(line.gameObject.activeSelf);
        // After another rest the turret fires again and the beam returns.
        Engine.Run(1f);
        Assert.True(beam.gameObject.activeSelf);
        NoErrors();
    }

    // Nobody takes the gun: after disableGunTime it fades out and, once its sparkle has died, it is put away.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnUntakenGunFadesAndGoes(bool taken)
    {
        // An untaken gun is fully faded by 2.3 s and put away by 6.3 s. A taken gun stays opaque
        // and active.
        GunController gun;
        if (taken)
            HeroWithGun(Asset(BulletPrefab(10)), out gun);
        else
        {
            GunController g = null;
            Engine.Build(() => g = MakeGun(Asset(BulletPrefab(10)), new Vector2(5, 0.5f)));
            gun = g;
        }

        Engine.Run(2.3f);
        Assert.Equal(taken ? 1f : 0f, gun.GetComponent<SpriteRenderer>().color.a);
        Assert.True(gun.gameObject.activeSelf);
        Engine.Run(4f);
        Assert.Equal(taken, gun.gameObject.activeSelf);
        NoErrors();
    }

    // A punch knocks the gun out of the hands; it can be taken again only after takeCooldown.
    [Theory]
    [InlineData(0.1f, false)]
    [InlineData(1f, true)]
    public void APunchDropsTheGunForAWhile(float after, bool takenAgain)
    {
        // takeCooldown is 0.5 s: a touch 0.1 s after the drop is refused, and one after 1 s takes
        // the gun again.
        settings.takeCooldown = 0.5f;
        var hero = HeroWithGun(Asset(BulletPrefab(10)), out var gun);
        Engine.Step();

        hero.gunPos.DropGunOnPunch(false);
        Assert.False(hero.gunPos.hasGun);
        Assert.False(gun.GetComponent<SpringJoint2D>().enabled);
        // A dropped gun gets gravity 3 and an upward kick of 5, from the shipped gun-drop
        // settings.
        Assert.Equal(3f, gun.rb.gravityScale);
        Assert.Equal(5f, gun.rb.velocity.y);

        Engine.Run(after);
        gun.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Assert.Equal(takenAgain, hero.gunPos.hasGun);
        NoErrors();
    }

    // ---- Damage and death ----

    Player hero;
    Bot bot;

    // A bot level: the player on the left, a bot on the right, the HUD bound to both.
    void Duel(SpecialType heroSpecial = SpecialType.none, SpecialType botSpecial = SpecialType.none)
    {
        Engine.Build(() =>
        {
            Controls();
            hero = MakePlayer(special: heroSpecial);
            bot = MakeBot(special: botSpecial);
        });
        // 0.05 s lets the fighters start and the HUD bind to them.
        Engine.Run(0.05f);
    }

    static CollisionEffectsController Shot(float damage, Target from, DamagebleType type = DamagebleType.Gun)
    {
        var go = new GameObject("Shot");
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        // The object stays inactive while effectsList is set, because Unity runs Awake and
        // OnEnable only once it is activated; the same order is used for boosts, traps, zones and
        // shields below.
        go.SetActive(false);
        var shot = go.AddComponent<CollisionEffectsController>();
        shot.effectsList = Impact(damage, type);
        go.SetActive(true);
        shot.shootedUnit = from;
        return shot;
    }

    // A hit on the chest from the left.
    static void Hit(Component projectile, Health target)
    {
        var chest = target.GetComponent<Collider2D>();
        // The contact is on the chest's left edge, 0.25 from its centre, with the normal pointing
        // left, so the push goes to the right.
        projectile.SendMessage("OnCollisionEnter2D", Contact(chest, projectile.GetComponent<Collider2D>(), (Vector2)target.transform.position + Vector2.left * 0.25f, Vector2.left));
    }

    static IEnumerable<string> Numbers() => Object.FindObjectsOfType<HealingNumbers>().Select(n => n.GetComponent<Text>().text);

    [Theory]
    [InlineData("bullet")]
    [InlineData("grenade")]
    [InlineData("bomb")]
    [InlineData("saw")]
    public void EachWeaponTakesItsDamageOffTheFighterItHits(string weapon)
    {
        Duel();
        // One unit left of the bot, within the 1.2 radius used by both blasts.
        var at = bot.transform.position + Vector3.left;
        switch (weapon)
        {
            case "bullet":
                Hit(Shot(10, hero.current), bot);
                break;
            case "grenade":
                // The grenade loses its bullet controller and becomes an ExplosionCon whose blast
                // circle reaches the bot.
                var grenade = Shot(0, hero.current).gameObject;
                Object.DestroyImmediate(grenade.GetComponent<CollisionEffectsController>());
                grenade.transform.position = at;
                var blast = new GameObject("Blast").AddComponent<CircleCollider2D>();
                blast.radius = 1.2f;
                blast.transform.SetParent(grenade.transform, false);
                grenade.SetActive(false);
                var explosive = grenade.AddComponent<ExplosionCon>();
                explosive.effectsList = Impact(10);
                explosive.explosionCol = blast;
                grenade.SetActive(true);
                Hit(explosive, bot);
                break;
            case "bomb":
                Bomb bomb = null;
                Engine.Build(() =>
                {
                    var go = new GameObject("Bomb");
                    go.transform.position = at;
                    bomb = go.AddComponent<Bomb>();
                    bomb.timeBeforeTheExplosion = 1;
                    bomb.effectsList = Impact(10, DamagebleType.Traps);
                    bomb.explosionCol = go.AddComponent<CircleCollider2D>();
                    bomb.explosionCol.radius = 1.2f;
                    bomb.layerToExplode = (1 << Body) | (1 << Enemy);
                });
                // The 1 s fuse: at 0.9 s the bot is untouched, and by 1.1 s the bomb has gone off.
                Engine.Run(0.9f);
                Assert.Equal(100f, bot.health);
                Engine.Run(0.2f);
                break;
            case "saw":
                // The trap plays audio, so a Saw entry is added to the audio list for it to find.
                AudioManager.instance.audioFiles.trapAudio.Add(new TrapAudioFiles { type = TrapsType.Saw });
                var saw = Shot(0, null).gameObject;
                Object.DestroyImmediate(saw.GetComponent<CollisionEffectsController>());
                saw.SetActive(false);
                var trap = saw.AddComponent<NonBulletCon>();
                trap.effectsList = Impact(10, DamagebleType.Traps);
                trap.effectsList.trapsType = TrapsType.Saw;
                trap.effectsList.playAudio = true;
                trap.nonBulletImpactForce = 5;
                saw.SetActive(true);
                Hit(trap, bot);
                // The saw's impact force pushes the bot to the right, away from the hit.
                Assert.True(bot.iBalance.chestRb.velocity.x > 0);
                break;
        }
        Engine.Step();

        // Every weapon deals 10, so 100 becomes 90 and the hero is unharmed.
        Assert.Equal(90f, bot.health);
        Assert.Equal(100f, hero.health);
        Assert.Contains("10", Numbers());
        NoErrors();
    }

    // The last hit kills a fighter once: it falls apart, its bar empties, and the match is won or lost.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AFighterAtZeroDiesFallsApartAndTheMatchIsDecided(bool heroWins)
    {
        // Rows: the hero wins by hitting the bot, or loses by taking the hits. Each shot deals 60:
        // 100 → 40, then the second shot kills at −20.
        Duel();
        var told = new List<string>();
        Messenger<bool>.AddListener("winPanel", b => told.Add("win"));
        Messenger<bool>.AddListener("losePanel", b => told.Add("lose"));
        Health loser = heroWins ? bot : hero;
        Target winner = heroWins ? hero.current : bot.current;

        Hit(Shot(60, winner), loser);
        Engine.Run(0.5f);
        // The left bar is the hero's: 100 when the bot was hit, 40 when the hero was. The hit
        // fighter's bar fills to 0.4.
        Assert.Equal(heroWins ? 100f : 40f, float.Parse(hud.leftHealth.hp.text));
        Assert.Equal(0.4f, (heroWins ? hud.rightHealths[0] : hud.leftHealth).fillImage.fillAmount, 2);
        Assert.Empty(told);

        Hit(Shot(60, winner), loser);
        var pushed = loser.ChestRb().velocity;
        Hit(Shot(60, winner), loser);
        // A shot at a fighter already dead must not push its chest again.
        Assert.Equal(pushed, loser.ChestRb().velocity);
        Engine.Run(0.5f);

        Assert.False(loser.Alive());
        // Death switches off every hinge and spring joint, which lets the body fall apart.
        Assert.All(loser.GetComponentsInChildren<HingeJoint2D>(), j => Assert.False(j.enabled));
        Assert.All(loser.GetComponentsInChildren<SpringJoint2D>(), j => Assert.False(j.enabled));
        Assert.Equal("0", (heroWins ? hud.rightHealths[0] : hud.leftHealth).hp.text);
        Assert.Equal(heroWins ? "win" : "lose", told.First());
        Assert.Equal(heroWins ? 260 : 30, hud.GetCurrentPoints());
        NoErrors();
    }

    // ---- Melee ----

    // With no gun the stick swings the fists: a punch damages, knocks back, may knock the gun out and, for
    // PoisonIvy, poisons.
    [Theory]
    [InlineData(SpecialType.none, 0f, 75f, true)]
    [InlineData(SpecialType.PoisonIvy, 101f, 63f, false)]
    public void APunchDamagesPushesBackAndMayDisarm(SpecialType special, float dropChance, float healthLeft, bool botKeepsGun)
    {
        // Each punch deals 25, and a second hit within the punch cooldown is ignored, so two hits
        // give 75. PoisonIvy adds a 2-point tick at once (73) and more ticks over 3 s (63). A
        // dropChance of 0 never disarms, while 101 always does.
        settings.dropChance = dropChance;
        var poison = Pool(Prefab("Poison"));
        Knuckle fist = null;
        GunController gun = null;
        Engine.Build(() =>
        {
            Controls();
            hero = MakePlayer(special: special);
            var melee = hero.gameObject.AddComponent<MeleeCon>();
            var knuckle = new GameObject("Fist") { layer = Body };
            // The fist hangs from the left arm, which swings it.
            knuckle.transform.SetParent(hero.gunPos.leftArm.transform);
            fist = knuckle.AddComponent<Knuckle>();
            fist.punchCollider = knuckle.AddComponent<CircleCollider2D>();
            fist.buffEffect = poison;
            Set(melee, "knuckles", new[] { knuckle });
            bot = MakeBot(x: 1);
            gun = MakeGun(Asset(BulletPrefab(10)), new Vector2(1, 0.5f));
        });
        Engine.Step();
        // The bot holds the gun so that a disarm can be observed.
        bot.gunPos.GetGun(gun.rb);
        Assert.False(fist.gameObject.activeSelf);

        dual.rightJoystick.OnPointerDown(Pointer(new Vector2(40, 0)));
        Engine.Run(0.05f);
        Assert.True(fist.gameObject.activeSelf);
        Hit(fist, bot);
        Assert.Equal(new Vector2(8, 0), bot.iBalance.chestRb.velocity);
        Hit(fist, bot);

        // The first poison tick lands at once.
        Assert.Equal(special == SpecialType.PoisonIvy ? 73f : 75f, bot.health);
        Assert.Equal(botKeepsGun, bot.gunPos.hasGun);
        Engine.Run(3f);
        Assert.Equal(healthLeft, bot.health);
        // The cooldown is over: the next punch lands (and poisons again).
        Hit(fist, bot);
        // After the cooldown the next punch deals 25, plus 2 from the new poison tick for
        // PoisonIvy.
        Assert.Equal(healthLeft - (special == SpecialType.PoisonIvy ? 27 : 25), bot.health);
        NoErrors();
    }

    // ---- Pickups ----

    static BoostData Boosts()
    {
        var data = ScriptableObject.CreateInstance<BoostData>();
        data.jetWorkTime = 1;
        data.antigravityWorkTime = 1;
        data.gravity = -0.2f;
        return data;
    }

    [Theory]
    [InlineData(50f, 75f)]
    [InlineData(90f, 100f)]
    public void FirstAidHealsTheFighterWhoTouchesIt(float before, float after)
    {
        // The kit heals 25 and is capped at 100: 50 → 75, and 90 → 100.
        Duel();
        hero.health = before;
        var kit = new GameObject("FirstAid").AddComponent<FirstAid>();
        kit.bdata = Boosts();

        kit.SendMessage("OnTriggerEnter2D", hero.gunPos.leftArm.GetComponent<Collider2D>());
        // The kit is used up by the first touch, so the bot gets nothing.
        kit.SendMessage("OnTriggerEnter2D", bot.GetComponent<Collider2D>());

        Assert.Equal(after, hero.health);
        Assert.Equal(100f, bot.health);
        Assert.False(kit.gameObject.activeSelf);
        Assert.Contains("25", Numbers());
        NoErrors();
    }

    Boost MakeBoost(BoostType type, BoostsPropertyes props)
    {
        var go = new GameObject("Boost");
        go.SetActive(false);
        var boost = go.AddComponent<Boost>();
        Set(boost, "type", type);
        Set(boost, "upgradableData", Boosts());
        Set(boost, "propertyes", props);
        Set(boost, "trigger", go.AddComponent<CircleCollider2D>());
        go.SetActive(true);
        return boost;
    }

    // The jetpack takes gravity away for its time (half as long again for the Witcher); the stick flies the chest.
    [Theory]
    [InlineData(SpecialType.none, 1f)]
    [InlineData(SpecialType.Witcher, 1.5f)]
    public void TheJetpackLiftsForItsTime(SpecialType special, float time)
    {
        // Rows: jetWorkTime is 1 s, and the Witcher's jetpack lasts 1.5 times as long, 1.5 s.
        Duel(special);
        var props = ScriptableObject.CreateInstance<BoostsPropertyes>();
        props.JetSpritePrefab = (RectTransform)Prefab("Jet").transform;
        var jet = MakeBoost(BoostType.JetPack, props);

        jet.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        dual.leftJoystick.OnPointerDown(Pointer(new Vector2(0, 40)));
        // At 0.1 s before the end the boost still holds; 0.2 s later it has ended.
        Engine.Run(time - 0.1f);
        Assert.True(hero.isDjetBoost);
        Assert.All(hero.bodyRB, rb => Assert.Equal(0f, rb.gravityScale));
        Assert.True(hero.iBalance.chestRb.velocity.y > 0);
        // Unity names an instantiated copy "Jet(Clone)", which is how the flame sprite is found on
        // the chest.
        Assert.NotNull(hero.iBalance.chestRb.transform.Find("Jet(Clone)"));
        Assert.False(jet.gameObject.activeSelf);

        Engine.Run(0.2f);
        Assert.False(hero.isDjetBoost);
        Assert.All(hero.bodyRB, rb => Assert.Equal(1f, rb.gravityScale));
        Assert.Null(hero.iBalance.chestRb.transform.Find("Jet(Clone)"));
        NoErrors();
    }

    // The ameba goes after the nearest fighter other than the one who took it, and bites once.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheAmebaHuntsTheOtherFighter(bool heroTakesIt)
    {
        // The ameba prefab goes into the pool before Duel builds the scene.
        var props = ScriptableObject.CreateInstance<BoostsPropertyes>();
        var amebaPrefab = Pool(Prefab("Ameba"));
        amebaPrefab.AddComponent<Rigidbody2D>();
        props.amoeba = amebaPrefab.AddComponent<SuperAmeba>();
        Duel();
        var boost = MakeBoost(BoostType.Ameba, props);
        // Placed between the fighters, at x 0 and 3, so the prey is well away from it.
        boost.transform.position = new Vector3(1.5f, 3);
        Health taker = heroTakesIt ? hero : bot;
        Health prey = heroTakesIt ? bot : hero;

        boost.SendMessage("OnTriggerEnter2D", taker.GetComponent<Collider2D>());
        Engine.Step();
        var ameba = Object.FindObjectOfType<SuperAmeba>();
        var toPrey = ((Vector2)(prey.transform.position - ameba.transform.position)).normalized;
        // The ameba's velocity must point at the prey.
        Assert.Equal(toPrey.x, ameba.GetComponent<Rigidbody2D>().velocity.normalized.x, 3);

        // A collision with the fighter who took it does nothing; the prey's collision takes 90 and
        // the ameba is put away.
        ameba.SendMessage("OnCollisionEnter2D", Contact(taker.GetComponent<Collider2D>(), null, taker.transform.position, Vector2.up));
        Assert.Equal(100f, taker.health);
        ameba.SendMessage("OnCollisionEnter2D", Contact(prey.GetComponent<Collider2D>(), null, prey.transform.position, Vector2.up));
        Assert.Equal(10f, prey.health);
        Assert.False(ameba.gameObject.activeSelf);
        NoErrors();
    }

    // Touched by a fighter, the anti-gravity pickup becomes a zone: whatever enters it floats until its time is up.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AntiGravityFloatsWhatEntersIt(bool fighter)
    {
        // Rows: a fighter's arm or a plain crate enters the zone, and only the fighter sets
        // isGravityBoost.
        Duel();
        var go = new GameObject("AntiGrav");
        go.SetActive(false);
        var zone = go.AddComponent<AntiGrav>();
        var trigger = go.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        Set(zone, "data", Boosts());
        Set(zone, "trigger", trigger);
        Set(zone, "col", go.AddComponent<BoxCollider2D>());
        Set(zone, "rb", go.AddComponent<Rigidbody2D>());
        Set(zone, "sRenderer", go.AddComponent<SpriteRenderer>());
        Set(zone, "effect", go.AddComponent<ParticleSystem>());
        go.SetActive(true);
        var crate = new GameObject("Crate").AddComponent<Rigidbody2D>();
        crate.gameObject.AddComponent<BoxCollider2D>();
        var floating = fighter ? hero.gunPos.leftArm.GetComponent<Collider2D>() : crate.GetComponent<Collider2D>();

        // A fighter bumping the pickup switches its trigger on, which turns it into a zone.
        zone.SendMessage("OnCollisionEnter2D", Contact(hero.GetComponent<Collider2D>(), null, hero.transform.position, Vector2.up));
        Assert.True(trigger.enabled);
        zone.SendMessage("OnTriggerEnter2D", floating);
        // Whatever enters takes gravity −0.2 from the data and mass 50, and starts to rise.
        Assert.Equal(-0.2f, floating.attachedRigidbody.gravityScale);
        Assert.Equal(50f, floating.attachedRigidbody.mass);
        Assert.True(floating.attachedRigidbody.velocity.y > 0);
        Assert.Equal(fighter, hero.isGravityBoost);

        // 1.1 s is past antigravityWorkTime 1 s: gravity and mass return to 1 and the zone is put
        // away.
        Engine.Run(1.1f);
        Assert.Equal(1f, floating.attachedRigidbody.gravityScale);
        Assert.Equal(1f, floating.attachedRigidbody.mass);
        Assert.False(hero.isGravityBoost);
        Assert.False(go.activeSelf);
        NoErrors();
    }

    static T MakeShield<T>(Health host) where T : Shield
    {
        var go = new GameObject(typeof(T).Name) { layer = ShieldLayer, tag = "mirrorShield" };
        go.SetActive(false);
        go.transform.SetParent(host?.transform);
        // The mirror has a solid collider that bullets collide with; every other shield is a
        // trigger.
        go.AddComponent<CircleCollider2D>().isTrigger = typeof(T) != typeof(MirrorShield);
        var shield = go.AddComponent<T>();
        // Short, non-looping effects so that they finish within the test's run.
        EffectPlayer Fx(string name)
        {
            var fx = new GameObject(name);
            fx.transform.SetParent(go.transform);
            var player = fx.AddComponent<EffectPlayer>();
            player.effect = fx.AddComponent<ParticleSystem>();
            var main = player.effect.main;
            main.duration = 0.1f;
            main.loop = false;
            return player;
        }
        shield.hitEffect = Fx("Hit");
        shield.attackEffect = Fx("Attack");
        shield.endEffect = Fx("End");
        shield.charHit = Fx("CharHit");
        // The lightning and spines shields need extra parts; the basic and mirror shields need
        // none.
        if (shield is LightningShield) Set(shield, "attackOffsetHolder", new GameObject("Offset"));
        if (shield is SpinesShield) Set(shield, "capsule", go.AddComponent<CapsuleCollider2D>());
        return shield;
    }

    // A picked-up shield takes its share of each hit for its time; besides, the mirror turns bullets back, the
    // shock shield zaps and the thorns prick the foes that touch them.
    [Theory]
    [InlineData(ShieldType.basic)]
    [InlineData(ShieldType.mirror)]
    [InlineData(ShieldType.shock)]
    [InlineData(ShieldType.thorns)]
    public void AShieldAbsorbsAndStrikesBackForItsTime(ShieldType type)
    {
        // Each shield has 50 hp and absorbs 50% of a hit: a 40 shot puts 20 on the shield (50 →
        // 30) and 20 on health (100 → 80).
        Duel();
        var data = Boosts();
        data.BasicShield = new BoostData.Basic { hp = 50, absorb = 50, workTime = 1 };
        data.MirrorShield = new BoostData.Mirror { hp = 50, absorb = 50, workTime = 1 };
        data.LightningShield = new BoostData.Lightning { hp = 50, absorb = 50, workTime = 1, damage = 7, force = 100 };
        data.SpinesShield = new BoostData.Spines { hp = 50, absorb = 50, workTime = 1, damage = 7 };
        Shield shield = type switch
        {
            ShieldType.mirror => MakeShield<MirrorShield>(hero),
            ShieldType.shock => MakeShield<LightningShield>(hero),
            ShieldType.thorns => MakeShield<SpinesShield>(hero),
            _ => MakeShield<Shield>(hero),
        };
        hero.SetShield(data, UpgradesData.Instance.GetUpgradeData(type, true), shield.gameObject, type);
        Assert.True(shield.gameObject.activeSelf);

        var shot = Shot(40, bot.current);
        shot.gameObject.layer = EnemyBullet;
        if (type == ShieldType.mirror)
        {
            // The mirror gives the bullet to the hero and moves it onto the player bullet layer.
            shield.SendMessage("OnCollisionEnter2D", Contact(shot.col, shield.GetComponent<Collider2D>(), shield.transform.position, Vector2.left));
            Assert.Same(hero.current, shot.shootedUnit);
            Assert.Equal(PlayerBullet, shot.gameObject.layer);
        }
        else
            Hit(shot, hero);
        Assert.Equal(80f, hero.health);
        Assert.Equal(30f, hero.shieldHealth);

        // The arm and the body of the same bot touch the shield; the expected 93 is a single
        // 7-point hit from shock or thorns.
        shield.SendMessage("OnTriggerEnter2D", bot.gunPos.leftArm.GetComponent<Collider2D>());
        shield.SendMessage("OnTriggerEnter2D", bot.GetComponent<Collider2D>());
        Assert.Equal(type == ShieldType.shock || type == ShieldType.thorns ? 93f : 100f, bot.health);
        // Only the shock pushes the touching arm away, to the right.
        Assert.Equal(type == ShieldType.shock, bot.gunPos.leftArm.GetComponent<Rigidbody2D>().velocity.x > 0);

        // 1.3 s is past workTime 1 s, so the shield is gone and the next 40 comes off health in
        // full: 80 → 40.
        Engine.Run(1.3f);
        Assert.Equal(0f, hero.shieldHealth);
        Assert.False(shield.gameObject.activeSelf);
        Hit(Shot(40, bot.current), hero);
        Assert.Equal(40f, hero.health);
        NoErrors();
    }

    // A shield lying in the level goes onto the fighter whose body touches it first, and takes its share of the next hit.
    [Fact]
    public void AShieldPickupShieldsTheFighterWhoTouchesIt()
    {
        // A basic shield lying loose (no host) with a ShieldBoost pickup on it.
        Duel();
        var data = Boosts();
        data.BasicShield = new BoostData.Basic { hp = 50, absorb = 50, workTime = 1 };
        var shield = MakeShield<Shield>(null);
        var pickup = shield.gameObject.AddComponent<ShieldBoost>();
        Set(pickup, "bdata", data);
        Set(pickup, "shield", shield);
        shield.gameObject.SetActive(true);

        // The hero's arm touches first, so the shield goes onto the hero. The bot's touch after it
        // changes nothing, so only one takeBonus is counted.
        pickup.SendMessage("OnTriggerEnter2D", hero.gunPos.leftArm.GetComponent<Collider2D>());
        pickup.SendMessage("OnTriggerEnter2D", bot.GetComponent<Collider2D>());

        Assert.Same(hero.transform, shield.transform.parent);
        Assert.Equal(1, PlayFabStats.instance.GetStatistic(StatName.takeBonus));
        Hit(Shot(40, bot.current), hero);
        Assert.Equal(80f, hero.health);
        Assert.Equal(30f, hero.shieldHealth);
        Assert.Equal(0f, bot.shieldHealth);
        NoErrors();
    }

    // ---- Hero specials ----

    GameObject Effect(string name)
    {
        // Each effect prefab is pooled with a collider and a particle system, so the specials can
        // fetch copies.
        var go = Pool(Prefab(name));
        go.AddComponent<CircleCollider2D>();
        var ps = go.AddComponent<ParticleSystem>();
        return go;
    }

    [Theory]
    [InlineData(SpecialType.Deadpool)]
    [InlineData(SpecialType.WonderWoman)]
    [InlineData(SpecialType.Witcher)]
    [InlineData(SpecialType.Aquaman)]
    [InlineData(SpecialType.Rick)]
    [InlineData(SpecialType.HarleyQueen)]
    public void EachHeroSpecialWorksInTheFight(SpecialType special)
    {
        // The specials' prefabs are filled in the shipped settings before the fighters are built.
        var sp = settings.specials;
        (sp.wwShield = Effect("WonderShield")).AddComponent<WonderShield>().hitsToDisable = 5;
        var witcher = Effect("WitcherShield");
        witcher.AddComponent<WitcherShield>().hitPS = witcher.GetComponent<ParticleSystem>();
        sp.witcherShieldPrefab = witcher;
        sp.shield = Effect("WaterShield");
        sp.shieldHit = Effect("WaterHit");
        sp.teleport = Effect("Portal");
        sp.portalExpl = Effect("PortalBlast");
        // Layers 8 and 9 are named body and enemyBody, matching the constants.
        Engine.SetLayers("", "", "", "", "", "", "", "", "body", "enemyBody");
        Engine.Build(() =>
        {
            // A 60 by 60 level-bounds trigger around the fight, on layer 2, Unity's Ignore Raycast
            // layer.
            var bounds = new GameObject("Bounds") { tag = "levelBounds" }.AddComponent<PolygonCollider2D>();
            bounds.isTrigger = true;
            bounds.points = new[] { new Vector2(-30, -20), new Vector2(30, -20), new Vector2(30, 40), new Vector2(-30, 40) };
            bounds.gameObject.layer = 2;
            var hammer = new GameObject("Hammer");
            hammer.SetActive(false);
            hammer.AddComponent<HarleyHammer>();
            Controls();
            hero = MakePlayer(special: special);
            hero.gunPos.harleyHammer = hammer;
            bot = MakeBot();
        });
        Engine.Run(0.1f);
        void Shoot(float damage) => Hit(Shot(damage, bot.current), hero);
        switch (special)
        {
            // Deadpool regains about one point a second: 50 → 53 over 3 s.
            case SpecialType.Deadpool:
                hero.health = 50;
                Engine.Run(3f);
                Assert.Equal(53f, hero.health);
                break;
            // Three 10-point hits bring health to 70 and raise Wonder Woman's shield, which stops
            // the fourth; the fifth lands (60).
            case SpecialType.WonderWoman:
                for (int i = 0; i < 3; i++) Shoot(10);
                Assert.True(hero.specials.wwShield.col.enabled);
                Shoot(10);
                Assert.Equal(70f, hero.health);
                Shoot(10);
                Assert.Equal(60f, hero.health);
                break;
            // Of the first two hits, one is absorbed, leaving 90; 3.1 s later a hit lands in full
            // (80).
            case SpecialType.Witcher:
                Shoot(10);
                Shoot(10);
                Assert.Equal(90f, hero.health);
                Engine.Run(3.1f);
                Shoot(10);
                Assert.Equal(80f, hero.health);
                break;
            // At 25 health the water shield is up, and it halves the next 20: 25 → 15.
            case SpecialType.Aquaman:
                Shoot(75);
                Assert.True(hero.specials.aquaShield.activeSelf);
                Shoot(20);
                Assert.Equal(15f, hero.health);
                break;
            // At 15 health Rick starts teleporting, and a hit during the teleport is ignored.
            // After 1 s he has left, ending more than 3 from the origin.
            case SpecialType.Rick:
                Shoot(85);
                Assert.True(hero.specials.isRickTeleporting);
                Shoot(10);
                Assert.Equal(15f, hero.health);
                Engine.Run(1f);
                Assert.False(hero.specials.isRickTeleporting);
                Assert.True(Vector2.Distance(hero.transform.position, Vector2.zero) > 3);
                break;
            // A head-tagged bot just under the hero brings out Harley's hammer, 1.25 above the
            // bot's y.
            case SpecialType.HarleyQueen:
                bot.tag = "head";
                bot.transform.position = new Vector3(0, -1.2f);
                Engine.Run(0.1f);
                Assert.True(hero.gunPos.harleyHammer.activeSelf);
                Assert.Equal(-1.2f + 0.25f, hero.gunPos.harleyHammer.transform.position.y - 1, 2);
                break;
        }
        NoErrors();
    }

    // ---- Gun spawner, end-of-match bombs and the pool ----

    // The spawner drops a gun from the pool after startDelay, at once or once the match says "startSpawn".
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheGunSpawnerDropsGunsFromThePool(bool waitForMessage)
    {
        // Rows: the spawner drops right after startDelay, or waits for "startSpawn" and then
        // startDelay.
        var gunPrefab = Pool(MakeGun(Asset(BulletPrefab(10)), default, prefab: true).gameObject);
        Engine.Build(() =>
        {
            var spawner = new GameObject("Spawner").AddComponent<GunSpawner>();
            spawner.transform.position = new Vector3(4, 6);
            spawner.waitForMessage = waitForMessage;
            spawner.startDelay = 1;
            spawner.dropDeltaTime = 2;
            spawner.effectSpawnDelay = 0.2f;
            spawner.items = new[] { new Lobby.DropItem { gun = gunPrefab, dropChance = 1 } };
        });

        // 1.3 s is past the 1 s startDelay.
        Engine.Run(1.3f);
        if (waitForMessage)
        {
            Assert.Empty(Object.FindObjectsOfType<GunController>());
            Messenger.Broadcast("startSpawn");
            Engine.Run(1.3f);
        }
        var gun = Object.FindObjectsOfType<GunController>().Single();
        // The gun appears at the spawner's own position.
        Assert.Equal(new Vector3(4, 6), gun.transform.position);
        // dropDeltaTime 2 s later, a second gun follows.
        Engine.Run(2f);
        Assert.Equal(2, Object.FindObjectsOfType<GunController>().Length);
        NoErrors();
    }

    // At the end of a match bombs rain from the pool, one every spawnDelay, until the pool has none left.
    [Theory]
    [InlineData(false, 2)]
    [InlineData(true, 5)]
    public void EndOfMatchBombsRainWhileThePoolHasThem(bool poolGrows, int bombs)
    {
        // Two bombs are pooled. Starting after delay 0.5 s and spawning every 0.5 s, 2.7 s gives
        // drops at 0.5, 1.0, 1.5, 2.0 and 2.5 s: all 5 when the pool may grow, only 2 when it may
        // not.
        var bombPrefab = Prefab("Bomb");
        bombPrefab.AddComponent<Rigidbody2D>();
        var bomb = bombPrefab.AddComponent<Bomb>();
        // The 100 s fuse keeps every bomb alive for the count.
        bomb.timeBeforeTheExplosion = 100;
        bomb.effectsList = Impact(10, DamagebleType.Traps);
        bomb.explosionCol = bombPrefab.AddComponent<CircleCollider2D>();
        pool.itemsToPool.Add(new ObjectPoolItem { pooledObject = bombPrefab, pooledAmount = 2, willGrow = poolGrows });
        Engine.Build(() =>
        {
            var rain = new GameObject("EndBombs").AddComponent<EndBombsSpawner>();
            rain.transform.position = new Vector3(0, 10);
            rain.delay = 0.5f;
            rain.spawnDelay = 0.5f;
            rain.spawnSize = new Vector2(10, 0);
            rain.maxXForce = 3;
            rain.bombPrefab = bombPrefab;
        });

        Engine.Run(2.7f);
        var fallen = Object.FindObjectsOfType<Bomb>();
        Assert.Equal(bombs, fallen.Length);
        // The x positions stay within the spawnSize of 10, centred on the spawner, so between −5
        // and 5.
        Assert.All(fallen, b => Assert.InRange(b.transform.position.x, -5f, 5f));
        Assert.All(fallen, b => Assert.Equal(10f, b.transform.position.y));
        NoErrors();
    }

    // The pool makes its copies at the start (network ones through Photon when online), hands out the idle ones
    // and grows only the entries that may.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheObjectPoolHandsOutAndGrowsItsPools(bool online)
    {
        // The networked prefab is registered as a resource so that Photon can instantiate it by
        // name.
        var net = Prefab("Net");
        net.AddComponent<PhotonView>();
        Engine.AddResource("Net", net);
        var fixedOne = Prefab("Fixed");
        var growing = Prefab("Growing");
        if (online)
        {
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            PhotonNetwork.CreateRoom("duel");
            Engine.Step();
        }
        ObjectPooler level = null;
        Engine.Build(() =>
        {
            level = new GameObject("LevelPool").AddComponent<ObjectPooler>();
            level.itemsToPool = new List<ObjectPoolItem>
            {
                new ObjectPoolItem { pooledObject = net, pooledAmount = 1, hasPhotonView = true },
                new ObjectPoolItem { pooledObject = fixedOne, pooledAmount = 2, willGrow = false },
                new ObjectPoolItem { pooledObject = growing, pooledAmount = 1 },
            };
        });
        Engine.Step();

        // Activating a handed-out object marks it as busy, so the next request gets another one.
        GameObject Take(GameObject prefab)
        {
            var go = level.GetPooledObject(prefab, Vector3.one, Quaternion.identity);
            go?.SetActive(true);
            return go;
        }
        var first = Take(fixedOne);
        var second = Take(fixedOne);
        Assert.True(level.IsInPool(first) && level.IsInPool(second) && first != second);
        Assert.Equal(Vector3.one, first.transform.position);
        // The fixed entry had 2 copies and may not grow, so a third request gets null.
        Assert.Null(Take(fixedOne));
        first.SetActive(false);
        // A released copy is handed out again.
        Assert.Same(first, Take(fixedOne));

        // The growing entry makes a new copy when its only one is busy.
        Assert.NotSame(Take(growing), Take(growing));
        var fromNet = Take(net);
        // Online, the Photon copy is not in the local pool and has a view id; offline it is a pool
        // copy.
        Assert.Equal(online, !level.IsInPool(fromNet) && fromNet.GetComponent<PhotonView>().ViewID != 0);
    }

    // ---- Rules the fight rests on ----

    // A lethal hit on the player may be held while one more chance is offered: a watched video spares it, a
    // refusal deals it.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OneMoreChanceCanSpareALethalHit(bool watchVideo)
    {
        // An offer banner with its yes and no buttons.
        Ragdoll.Offers.OfferProperty Offer() => new Ragdoll.Offers.OfferProperty
        { banner = new GameObject("Banner"), yes = new GameObject("Yes").AddComponent<Button>(), no = new GameObject("No").AddComponent<Button>() };
        Ragdoll.Offers.CustomOffer offer = null;
        Engine.Build(() =>
        {
            offer = new GameObject("Offers").AddComponent<Ragdoll.Offers.CustomOffer>();
            offer.moreChanceProperty = Offer();
            offer.rateGameProperty = Offer();
            offer.characterRentProperty = Offer();
            // loosesToOffer 0 makes the offer available on the first lethal hit.
            offer.loosesToOffer = 0;
            offer.heroesToRent = new UnityEngine.UI.Extensions.CharacterStore.HeroType[0];
        });
        Duel();
        var told = new List<string>();
        Messenger<bool>.AddListener("losePanel", b => told.Add("lose"));

        // The 120 hit is held: health stays at 100 and the game pauses at timeScale 0 while the
        // banner shows.
        Hit(Shot(120, bot.current), hero);
        Assert.Equal(100f, hero.health);
        Assert.True(offer.moreChanceProperty.banner.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        (watchVideo ? offer.moreChanceProperty.yes : offer.moreChanceProperty.no).onClick.Invoke();
        Engine.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(offer.moreChanceProperty.banner.activeSelf);
        Assert.Equal(watchVideo, hero.Alive());
        // Refusing applies the held hit, 100 − 120 = −20, and the lose panel is sent; watching the
        // video drops it.
        Assert.Equal(watchVideo ? 100f : -20f, hero.health);
        Assert.Equal(watchVideo ? 0 : 1, told.Count);

        // The offer comes once a match.
        Hit(Shot(120, bot.current), hero);
        Assert.False(hero.Alive());
        NoErrors();
    }

    // Each hit meets the hero specials first (Aquaman's water, the Witcher's shield), then the picked-up shield,
    // and only what is left comes off health; the number shown is what health really lost.
    [Theory]
    [InlineData(SpecialType.none, false, 40f, 60f, 50f)]
    [InlineData(SpecialType.none, true, 40f, 80f, 30f)]
    [InlineData(SpecialType.Aquaman, true, 40f, 90f, 40f)]
    [InlineData(SpecialType.Witcher, true, 40f, 100f, 50f)]
    [InlineData(SpecialType.none, false, 130f, -30f, 50f)]
    public void DamageMeetsHeroSpecialsThenTheShieldThenHealth(SpecialType special, bool shielded, float damage, float health, float shieldLeft)
    {
        // Rows: unshielded, 40 leaves 60. The basic shield takes half, so health is 80 and the
        // shield 30. Aquaman's water halves the 40 to 20 before the shield halves that, so health
        // is 90 and the shield 40. The Witcher's shield takes it all. A 130 hit leaves −30.
        settings.specials.healthToEnable = 100;
        settings.specials.shield = Effect("WaterShield");
        settings.specials.shieldHit = Effect("WaterHit");
        (settings.specials.witcherShieldPrefab = Effect("WitcherShield")).AddComponent<WitcherShield>();
        Duel(special);
        if (special == SpecialType.Aquaman) hero.specials.SetAquaManShield();
        if (special == SpecialType.Witcher) hero.specials.WitcherShield();
        var data = Boosts();
        data.BasicShield = new BoostData.Basic { hp = 50, absorb = 50, workTime = 10 };
        // shieldHealth is set directly; without an active shield it stays at 50, so it only counts
        // once SetShield runs.
        hero.shieldHealth = 50;
        if (shielded)
            hero.SetShield(data, UpgradesData.Instance.GetUpgradeData(ShieldType.basic, true), MakeShield<Shield>(hero).gameObject, ShieldType.basic);

        Hit(Shot(damage, bot.current), hero);

        Assert.Equal(health, hero.health);
        Assert.Equal(shieldLeft, hero.shieldHealth);
        if (health < 100)
            Assert.Contains(Mathf.RoundToInt(Mathf.Min(100 - health, 100)).ToString(), Numbers());
        NoErrors();
    }

    // The chest is turned upright wherever the fighter stands; one standing straight is not turned at all.
    [Theory]
    [InlineData(0f, 0f)]
    [InlineData(5f, 0f)]
    [InlineData(5f, 30f)]
    [InlineData(-5f, -30f)]
    public void TheBodyTurnsBackUprightWhereverItStands(float x, float tilt)
    {
        // Rows: upright fighters at x 0 and 5 don't turn. A tilt of 30 spins back with negative
        // angular velocity, and −30 with positive.
        Engine.Build(() =>
        {
            Controls();
            hero = MakePlayer(x: x);
        });
        // An extra upward force, so that the turning is easy to measure.
        hero.iBalance.additionalUpwardForce = 10;
        hero.transform.rotation = Quaternion.Euler(0, 0, tilt);
        // A single physics step's worth of time, enough for the first correction.
        Engine.Run(0.02f);

        float spin = hero.iBalance.chestRb.angularVelocity;
        Assert.Equal(tilt == 0 ? 0 : -Mathf.Sign(tilt), Mathf.Abs(spin) < 0.01f ? 0 : Mathf.Sign(spin));
        NoErrors();
    }
}
