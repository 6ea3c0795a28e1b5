/*
 * Exercises fight rules by driving one shared FightJobTests instance through reflection. Call
 * finds a method by name and argument count, Get reads a field, and the Hero, Bot, Duel, Shot and
 * Hit wrappers build duels, projectiles and hits from them. Each test sets up a scene and advances
 * it with Engine.Step, Engine.Run or Engine.Build, then checks health, quest progress, object
 * counts or component flags. Quest registers a daily quest for one stat on the DailyQuestData
 * singleton, so kill rules show up as quest progress. Most tests end with NoErrors, which fails on
 * any logged exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ArtificialIntelligence;
using Managers;
using Person;
using Photon.Pun;
using Ragdoll.Boosts;
using Ragdoll.HealthSystem;
using Ragdoll.Offers;
using Ragdoll.Upgrades;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Rules under the fighting jobs. The level is FightJobTests' own (its constructor starts with Engine.Reset()),
// reached through reflection so that it is not written twice.
public class FightRuleTests
{
    /// <summary>
    /// Includes private and static members, so the level's helpers and fields are reached whatever
    /// their access.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// xUnit creates a new FightRuleTests for every test case, so each case also gets a new level.
    /// </summary>
    readonly FightJobTests level = new FightJobTests();

    /// <summary>
    /// Only the name and the parameter count are matched, so overloads with equal counts are not
    /// told apart and the first one found is invoked. An exception thrown inside arrives wrapped in
    /// a TargetInvocationException.
    /// </summary>
    object Call(string name, params object[] args) =>
        typeof(FightJobTests).GetMethods(All).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(level, args);
    /// <summary>
    /// An unknown name gives a null FieldInfo and so a NullReferenceException, and a wrong T gives
    /// an InvalidCastException.
    /// </summary>
    T Get<T>(string name) => (T)typeof(FightJobTests).GetField(name, All).GetValue(level);

    Player Hero => Get<Player>("hero");
    Bot Bot => Get<Bot>("bot");
    void Duel() => Call("Duel", SpecialType.none, SpecialType.none);
    /// <summary>
    /// The trap cases pass null for from, so no fighter owns the shot; the type defaults to Gun.
    /// </summary>
    CollisionEffectsController Shot(float damage, Ragdoll.Targets.Target from, DamagebleType type = DamagebleType.Gun) =>
        (CollisionEffectsController)Call("Shot", damage, from, type);
    void Hit(Component projectile, Health target) => Call("Hit", projectile, target);
    /// <summary>
    /// Checks every line Engine.Log has gathered so far.
    /// </summary>
    static void NoErrors() => Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));

    // Today's quests count the kill stats; the one-more-chance offer is not waiting.
    static QuestStatus Quest(DailyStatName stat)
    {
        // The singleton and the offer are made only when Instance is null. Tests that need a clean
        // quest list set Instance to null first; otherwise quests from earlier calls stay in the
        // lists.
        if (DailyQuestData.Instance == null)
        {
            DailyQuestData.Instance = ScriptableObject.CreateInstance<DailyQuestData>();
            var offer = new GameObject("Offer");
            // The object is deactivated before CustomOffer is added, so Unity runs none of the
            // component's Awake or OnEnable.
            offer.SetActive(false);
            CustomOffer.instance = offer.AddComponent<CustomOffer>();
        }
        // Each stat gets its own index, 100 plus its enum value; for example, a stat with value 3
        // gets 103.
        var quest = new QuestStatus { questIndex = 100 + (int)stat, stat = stat, needed = 5 };
        DailyQuestData.Instance.todaysQuests.Add(quest.questIndex);
        DailyQuestData.Instance.statusList.Add(quest);
        return quest;
    }

    // A trap finishes a fighter the hero hit last: the kill counts as the hero's kill with a trap.
    [Theory]
    [InlineData(60f)]
    [InlineData(100f)]
    public void ATrapKillAfterTheHerosHitCountsAsKillWithTrap(float trapDamage)
    {
        // Clears earlier quests so that only the quest registered below is counted.
        DailyQuestData.Instance = null;
        Duel();
        var trap = Quest(DailyStatName.killWithTrap);
        // The hero's 50-damage shot lands first, so the hero is the last fighter to hit the bot.
        Hit(Shot(50, Hero.current), Bot);
        // The trap shot has no owner. The bot starts at 100 after Duel (10 saw damage leaves it at
        // 90), so 50 + 60 or 50 + 100 kills it.
        Hit(Shot(trapDamage, null, DamagebleType.Traps), Bot);
        // One step lets the damage and death handling run before the checks.
        Engine.Step();
        Assert.False(Bot.Alive());
        Assert.Equal(1, trap.progress);
        NoErrors();
    }

    // The gun stats name the killer's gun: killWithGun when the hero kills, killedByGun when the hero is killed.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void KillWeaponStatsFollowWhoKilledWhom(bool heroKills)
    {
        DailyQuestData.Instance = null;
        var asset = Call("Asset", Call("BulletPrefab", 10f, 1, "Bullet"), GunObject.type.noCooldown);
        Player hero = null;
        Bot bot = null;
        GunController gun = null;
        // The scene is built by hand so that a gun can lie within the hero's reach and the bot
        // stays unarmed.
        Engine.Build(() =>
        {
            Call("Controls");
            hero = (Player)Call("MakePlayer", "Hero", 0f, 8, SpecialType.none, false);
            bot = (Bot)Call("MakeBot", "Bot", 3f, 9, SpecialType.none);
            gun = (GunController)Call("MakeGun", asset, new Vector2(0.5f, 0.5f), "Pistol", false);
        });
        Engine.Step();
        // Sends the trigger message directly, as if the hero's collider had touched the gun; the
        // short run lets the pickup settle.
        gun.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Engine.Run(0.05f);
        // These quests are registered after the pickup, so they count only the kill.
        var withGun = Quest(DailyStatName.killWithGun);
        var byGun = Quest(DailyStatName.killedByGun);

        Health victim = heroKills ? bot : hero;
        var killer = heroKills ? hero.current : bot.current;
        // Two 60-damage shots make 120 against 100 health, so the second shot kills.
        Hit(Shot(60, killer), victim);
        Hit(Shot(60, killer), victim);
        Engine.Step();

        Assert.False(victim.Alive());
        // Only the hero holds a gun, so killWithGun counts only when the hero is the killer.
        Assert.Equal(heroKills ? 1 : 0, withGun.progress);
        Assert.Equal(0, byGun.progress);   // the bot held no gun
        NoErrors();
    }

    // Once the match is decided, later messages (a hit on the corpse, the hero's own death) announce nothing more.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheWinIsAnnouncedOnce(bool heroDiesAfter)
    {
        Duel();
        var told = new List<string>();
        // The listeners record every panel that is announced, in order.
        Messenger<bool>.AddListener("winPanel", b => told.Add("win"));
        Messenger<bool>.AddListener("losePanel", b => told.Add("lose"));
        // 100 damage kills the bot at once and decides the match for the hero.
        Hit(Shot(100, Hero.current), Bot);
        Engine.Step();
        // The later event either kills the hero with an ownerless trap shot or hits the dead bot
        // again. Neither may add a lose or a second win.
        if (heroDiesAfter)
            Hit(Shot(100, null, DamagebleType.Traps), Hero);
        else
            Hit(Shot(10, Hero.current), Bot);
        // 0.2 s gives any delayed announcement time to fire before the check.
        Engine.Run(0.2f);
        Assert.Equal(new[] { "win" }, told);
        NoErrors();
    }

    // The bullet-lifetime upgrade keeps the hero's bullets flying that much longer.
    [Theory]
    [InlineData(0f, 0)]
    [InlineData(0.5f, 1)]
    public void TheBulletLifetimeUpgradeKeepsBulletsLonger(float bonus, int flyingAfter)
    {
        var bullet = (CollisionEffectsController)Call("BulletPrefab", 10f, 1, "Bullet");
        bullet.gameObject.AddComponent<SpriteRenderer>();
        var life = bullet.gameObject.AddComponent<BulletDestroy>();
        life.type = BulletDestroy.disableType.lifeTime;
        // With no bonus, a bullet fired within the first 0.1 s is gone by 0.4 s. With the 0.5
        // bonus it lasts until at least 0.8 s, which is past the count taken at about 0.6 s.
        life.lifeTime = 0.3f;
        var asset = (GunObject)Call("Asset", bullet, GunObject.type.noCooldown);
        asset.fireRate = 2;
        // The bonus is set on the pistol's upgrade data before the hero is given the gun.
        UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, true).BulletLifeTime = bonus;
        Call("HeroWithGun", asset, null);
        var stick = Get<DualJoystickTouchContoller>("dual").rightJoystick;

        // Pressing the right stick starts the firing, and the pointer-up below ends it.
        stick.OnPointerDown(new PointerEventData(null) { position = new Vector2(30, 0) });
        Engine.Run(0.1f);
        // The 0.1 s hold must produce exactly one bullet.
        Assert.Single(Object.FindObjectsOfType<CollisionEffectsController>());
        stick.OnPointerUp(new PointerEventData(null));
        // Puts the count about 0.6 s after the press: past the plain 0.3 s lifetime but within 0.8
        // s.
        Engine.Run(0.5f);
        Assert.Equal(flyingAfter, Object.FindObjectsOfType<CollisionEffectsController>().Length);
        NoErrors();
    }

    // A fighter who cannot take the gun (its gun hand is off) leaves it sparkling; one who can takes it and the
    // sparkle stops.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OnlyATakenGunStopsItsSparkle(bool canTake)
    {
        var asset = Call("Asset", Call("BulletPrefab", 10f, 1, "Bullet"), GunObject.type.noCooldown);
        Player hero = null;
        GunController gun = null;
        Engine.Build(() =>
        {
            Call("Controls");
            hero = (Player)Call("MakePlayer", "Hero", 0f, 8, SpecialType.none, false);
            gun = (GunController)Call("MakeGun", asset, new Vector2(1, 0.5f), "Pistol", false);
        });
        Engine.Step();
        // Whether the gun hand is enabled decides whether this touch may take the gun.
        hero.gunPos.enabled = canTake;

        gun.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Engine.Run(0.1f);
        // A refused toucher leaves the aim line off.
        if (!canTake)
        {
            Assert.False(gun.GetComponent<AimController>().enabled);
            Assert.False(gun.GetComponentInChildren<LineRenderer>().enabled);
        }
        // Reads the state a full second after the touch.
        Engine.Run(0.9f);

        Assert.Equal(canTake, hero.gunPos.hasGun);
        Assert.Equal(!canTake, gun.notTakenEffect.isPlaying);
        // The gun object stays active in either case.
        Assert.True(gun.gameObject.activeSelf);
        NoErrors();
        // A refused touch leaves the gun free: the fighter takes it once it can.
        hero.gunPos.enabled = true;
        // No engine step runs between this message and the check, so the pickup must happen inside
        // the message handler itself.
        gun.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Assert.True(hero.gunPos.hasGun);
    }

    // A saw cuts with its sound on or off.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ASawCutsWithOrWithoutAudio(bool playAudio)
    {
        Duel();
        // Adds a saw entry to the trap audio list, so the audio path has something to find when
        // playAudio is on.
        AudioManager.instance.audioFiles.trapAudio.Add(new TrapAudioFiles { type = TrapsType.Saw });
        // The zero-damage shot is used only for its game object. Its CollisionEffectsController is
        // removed so that only the saw component deals damage.
        var saw = Shot(0, null).gameObject;
        Object.DestroyImmediate(saw.GetComponent<CollisionEffectsController>());
        // Deactivated so that effectsList is set before the NonBulletCon's Awake and OnEnable run
        // on reactivation.
        saw.SetActive(false);
        var trap = saw.AddComponent<NonBulletCon>();
        trap.effectsList = (ImpactEffectsList)Call("Impact", 10f, DamagebleType.Traps);
        trap.effectsList.trapsType = TrapsType.Saw;
        trap.effectsList.playAudio = playAudio;
        saw.SetActive(true);
        Hit(trap, Bot);
        Engine.Step();
        // The saw's impact deals 10, so the bot drops from 100 to 90 with sound on or off.
        Assert.Equal(90f, Bot.health);
        NoErrors();
    }

    // Anti-gravity floats what it holds for its whole work time, not a part of it.
    [Theory]
    [InlineData(1f)]
    [InlineData(2f)]
    public void AntiGravityLastsItsTime(float workTime)
    {
        Duel();
        var go = new GameObject("AntiGrav");
        // Stays inactive while the level's Set fills the AntiGrav's private fields, so the zone
        // starts up with all of them present.
        go.SetActive(false);
        var zone = go.AddComponent<AntiGrav>();
        var trigger = go.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        var data = (BoostData)Call("Boosts");
        // The checks below fall at workTime − 0.1 and workTime + 0.1.
        data.antigravityWorkTime = workTime;
        void Set(string field, object value) => Call("Set", zone, field, value);
        Set("data", data);
        Set("trigger", trigger);
        Set("col", go.AddComponent<BoxCollider2D>());
        Set("rb", go.AddComponent<Rigidbody2D>());
        Set("sRenderer", go.AddComponent<SpriteRenderer>());
        Set("effect", go.AddComponent<ParticleSystem>());
        go.SetActive(true);
        // A new Rigidbody2D has Unity's default gravity scale of 1.
        var crate = new GameObject("Crate").AddComponent<Rigidbody2D>();
        var box = crate.gameObject.AddComponent<BoxCollider2D>();

        // The hero's collision comes first, and then the crate's collider enters the trigger.
        zone.SendMessage("OnCollisionEnter2D", (Collision2D)Call("Contact", Hero.GetComponent<Collider2D>(), null, (Vector2)Hero.transform.position, Vector2.up));
        zone.SendMessage("OnTriggerEnter2D", box);
        Engine.Run(workTime - 0.1f);
        // Just before the work time ends, the crate still floats at −0.2 gravity. With 2 s, a zone
        // that stopped partway would already fail here.
        Assert.Equal(-0.2f, crate.gravityScale);
        Engine.Run(0.2f);
        // 0.1 s after the end, the crate's gravity is back to 1.
        Assert.Equal(1f, crate.gravityScale);
        NoErrors();
    }
    // The crab grenade's walk ends (its death animation starts) 0.35 s before its fuse, lifetime bonus included.
    [Theory]
    [InlineData(0f, true)]
    [InlineData(0.5f, false)]
    public void TheCrabStopsJustBeforeItsFuseWithTheLifetimeBonus(float bonus, bool stoppedAt)
    {
        var go = new GameObject("Crab");
        // Stays inactive until every component and field is set, so the crab and the fuse start
        // with all of them.
        go.SetActive(false);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        go.AddComponent<TrailRenderer>();
        go.AddComponent<ProjectileRotation>();
        var fuse = go.AddComponent<ExplosionCon>();
        fuse.effectsList = (ImpactEffectsList)Call("Impact", 10f, DamagebleType.Gun);
        // Without the bonus, the 1 s fuse makes the walk end at 0.65 s, before the check at 0.75
        // s. With the 0.5 bonus the fuse is 1.5 s and the walk ends at 1.15 s, so the end
        // animation is still off at 0.75 s.
        fuse.timeToExplosion = 1;
        var crab = go.AddComponent<CrabController>();
        crab.rb = go.GetComponent<Rigidbody2D>();
        crab.trigger = go.AddComponent<BoxCollider2D>();
        crab.endAnim = go.AddComponent<Animator>();
        crab.moveAnim = go.AddComponent<Animator>();
        fuse.lifeTimeMod = bonus;   // as the gun sets it before it lets the crab go
        go.SetActive(true);
        Engine.Run(0.75f);
        Assert.Equal(stoppedAt, crab.endAnim.enabled);
    }

    // ---- Fighters, guns, boosts and shields ----

    // The jetpack's strong damping stops the chest's spin; it never turns it round or makes it grow.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheJetpackDampsTheSpinWithoutReversingIt(bool hero)
    {
        Duel();
        if (hero) Hero.DjetPack(); else Bot.DjetPack();
        // The chest rigidbody of whichever fighter wears the jetpack.
        var chest = hero ? Hero.iBalance.chestRb : Bot.iBalance.chestRb;
        chest.angularVelocity = 10;
        Engine.Run(0.02f);
        // After one 0.02 s step the spin must lie between 0 and its starting 10.
        Assert.InRange(chest.angularVelocity, 0f, 10f);
    }

    // On the first launch the boosts' save keeps every configured value, and later launches load them.
    [Fact]
    public void TheFirstBoostSaveKeepsTheShieldAndAmebaValues()
    {
        // Builds an inactive Boost, gives it the data and a trigger, then activates it so its
        // start-up code runs. Returns the data the Boost holds afterwards.
        BoostData Wake(BoostData data)
        {
            var go = new GameObject("Boost");
            go.SetActive(false);
            var boost = go.AddComponent<Boost>();
            Call("Set", boost, "upgradableData", data);
            Call("Set", boost, "trigger", go.AddComponent<CircleCollider2D>());
            go.SetActive(true);
            return (BoostData)typeof(Boost).GetField("upgradableData", All).GetValue(boost);
        }
        var data = (BoostData)Call("Boosts");
        data.BasicShield = new BoostData.Basic { hp = 50, absorb = 40, workTime = 5 };
        data.firstAidHp = 30;
        data.amebaDamage = 70;
        // The first wake gets the configured data and makes the first save. The second gets null
        // and must read the same values back.
        foreach (var got in new[] { Wake(data), Wake(null) })
        {
            Assert.Equal(50f, got.BasicShield.hp);
            Assert.Equal(30f, got.firstAidHp);
            Assert.Equal(70f, got.amebaDamage);
            // jetWorkTime is not set here, yet both wakes must report 1.
            Assert.Equal(1f, got.jetWorkTime);
        }
    }

    // Online, when two fighters' pickups of one gun arrive one after the other, the first keeps it.
    [Fact]
    public void TheFirstOfTwoPickupsOnlineKeepsTheGun()
    {
        var asset = Call("Asset", Call("BulletPrefab", 10f, 1, "Bullet"), GunObject.type.noCooldown);
        // Connecting and creating a room, with a step after each, come before any networked
        // instantiation or RPC.
        PhotonNetwork.ConnectUsingSettings();
        Engine.Step();
        PhotonNetwork.CreateRoom("duel");
        Engine.Step();
        // Registers the networked player objects under the names that PhotonNetwork.Instantiate
        // loads below.
        Engine.AddResource("Hero", ((Player)Call("MakePlayer", "Hero", 0f, 8, SpecialType.none, true)).gameObject);
        Engine.AddResource("Rival", ((Player)Call("MakePlayer", "Rival", 2f, 9, SpecialType.none, true)).gameObject);
        GunController gun = null;
        Engine.Build(() =>
        {
            Call("Controls");
            gun = (GunController)Call("MakeGun", asset, new Vector2(1, 0.5f), "Pistol", false);
        });
        var hero = PhotonNetwork.Instantiate("Hero", Vector3.zero, Quaternion.identity).GetComponent<Player>();
        var rival = PhotonNetwork.Instantiate("Rival", new Vector3(2, 0), Quaternion.identity).GetComponent<Player>();
        Engine.Step();

        // Both pickups are sent back to back, with no step between them, and the hero's goes
        // first.
        gun.pView.RPC("CollisionControlNetwork", RpcTarget.All, hero.photonView.ViewID);
        gun.pView.RPC("CollisionControlNetwork", RpcTarget.All, rival.photonView.ViewID);
        Engine.Step();

        Assert.True(hero.gunPos.hasGun);
        Assert.False(rival.gunPos.hasGun);
        // The gun's gp must be the hero's gun hand, not the rival's.
        Assert.Same(hero.gunPos, gun.gp);
        NoErrors();
    }

    // A second client that gets the master's drop places the gun where the master did.
    class OtherClient : MonoBehaviour
    {
        /// <summary>
        /// Sits on the PhotonView's object, so RPCs sent to that view reach it, and it forwards
        /// them to the second spawner.
        /// </summary>
        internal GunSpawner spawner;
        /// <summary>
        /// Both overloads are declared, so the master's message is received with or without a
        /// place.
        /// </summary>
        [PunRPC] void SelectGun(int rand) => Pass(rand);
        [PunRPC] void SelectGun(int rand, Vector2 place) => Pass(rand, place);
        /// <summary>
        /// Looks SelectGun up on GunSpawner by name and calls it with the same arguments.
        /// </summary>
        void Pass(params object[] args) => typeof(GunSpawner).GetMethod("SelectGun", All).Invoke(spawner, args);
    }

    [Fact]
    public void EveryClientDropsTheGunAtTheMastersSpot()
    {
        var prefab = ((GunController)Call("MakeGun", Call("Asset", Call("BulletPrefab", 10f, 1, "Bullet"), GunObject.type.noCooldown), default(Vector2), "Pistol", true)).gameObject;
        // Registers the pistol prefab with the level's Pool before any spawner runs.
        Call("Pool", prefab, 0);
        PhotonNetwork.ConnectUsingSettings();
        Engine.Step();
        PhotonNetwork.CreateRoom("duel");
        Engine.Step();
        Engine.Build(() =>
        {
            GunSpawner Spawner(GameObject go, bool master)
            {
                var spawner = go.AddComponent<GunSpawner>();
                spawner.type = GunSpawner.SpawnType.Bound;
                spawner.boundingBox = new Vector2(20, 0);
                // Only the master picks a spot; the other spawner waits for its message.
                spawner.waitForMessage = !master;
                spawner.startDelay = 0.1f;
                // A 0.1 s start delay with a 100 s gap between drops leaves one drop per spawner
                // in the 0.5 s run, which gives the two guns counted below.
                spawner.dropDeltaTime = 100;
                spawner.items = new[] { new Lobby.DropItem { gun = prefab, dropChance = 1 } };
                return spawner;
            }
            var view = new GameObject("Spawner").AddComponent<PhotonView>();
            Spawner(view.gameObject, true);
            // The second spawner is on its own object, so it hears the master only through
            // OtherClient.
            view.gameObject.AddComponent<OtherClient>().spawner = Spawner(new GameObject("Spawner2"), false);
        });
        Engine.Run(0.5f);
        var guns = Object.FindObjectsOfType<GunController>();
        Assert.Equal(2, guns.Length);
        // Equal positions show that the second spawner used the master's place.
        Assert.Equal(guns[0].transform.position, guns[1].transform.position);
        NoErrors();
    }

    // A second pickup of the thorn shield reaches as far as the first.
    [Fact]
    public void TheThornShieldsReachDoesNotGrowWithEachPickup()
    {
        Duel();
        var data = (BoostData)Call("Boosts");
        data.SpinesShield = new BoostData.Spines { hp = 50, absorb = 50, workTime = 1, damage = 7, distance = 2 };
        // MakeShield is generic, so it is closed over SpinesShield before it is invoked for the
        // hero.
        var shield = typeof(FightJobTests).GetMethod("MakeShield", All).MakeGenericMethod(typeof(SpinesShield)).Invoke(level, new object[] { Hero });
        var capsule = ((Component)shield).GetComponent<CapsuleCollider2D>();
        var sizes = new List<Vector2>();
        // Applies the same thorn shield twice; the capsule size after each pickup must be the
        // same.
        for (int i = 0; i < 2; i++)
        {
            Hero.SetShield(data, UpgradesData.Instance.GetUpgradeData(ShieldType.thorns, true), ((Component)shield).gameObject, ShieldType.thorns);
            sizes.Add(capsule.size);
        }
        Assert.Equal(sizes[0], sizes[1]);
        NoErrors();
    }

    // A touch on the left side shows the floating joystick and a lifted finger hides it, in frames with no physics step too.
    [Fact]
    public void TheLeftJoystickFollowsTouchesInEveryFrame()
    {
        LeftJoystickTouchContoller touch = null;
        Engine.Build(() =>
        {
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var mm = new GameObject("Match").AddComponent<MultiplayerManager>();
            // The controller sees a tagged main camera and a disabled MultiplayerManager whose
            // input blocker is inactive.
            mm.enabled = false;
            mm.inputBlocker = new GameObject("Blocker");
            mm.inputBlocker.SetActive(false);
            var stick = (LeftJoystick)Call("Stick", "Left");
            // A floating stick, so a touch moves its background and shows it.
            stick.joystickStaysInFixedPosition = false;
            touch = new GameObject("Touch").AddComponent<LeftJoystickTouchContoller>();
            touch.leftJoystickBackgroundImage = stick.GetComponent<UnityEngine.UI.Image>();
            touch.maxHeight = 1;
        });
        // Writes Input's touch list through reflection, so each frame sees just finger 3 at (100,
        // 100).
        var touches = typeof(Input).GetField("touchList", All);
        void Finger(TouchPhase phase) => touches.SetValue(null, new List<Touch> { new Touch { fingerId = 3, position = new Vector2(100, 100), phase = phase } });
        var shown = new List<bool>();
        // Frames 1 and 7 run no fixed step (1/60 s frames, 0.02 s steps).
        for (int frame = 1; frame <= 7; frame++)
        {
            // Began on frame 1, Ended on frame 7, Stationary in between.
            Finger(frame == 1 ? TouchPhase.Began : frame == 7 ? TouchPhase.Ended : TouchPhase.Stationary);
            Engine.Step();
            shown.Add(touch.leftJoystickBackgroundImage.enabled);
        }
        // Shown from frame 1 through frame 6 and hidden on frame 7. Frames 1 and 7 pass only if
        // the controller reacts outside the fixed step.
        Assert.Equal(new[] { true, true, true, true, true, true, false }, shown);
        NoErrors();
    }
}
