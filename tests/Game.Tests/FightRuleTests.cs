using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ArtificialIntelligence;
using Managers;
using Person;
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
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    readonly FightJobTests level = new FightJobTests();

    object Call(string name, params object[] args) =>
        typeof(FightJobTests).GetMethods(All).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(level, args);
    T Get<T>(string name) => (T)typeof(FightJobTests).GetField(name, All).GetValue(level);

    Player Hero => Get<Player>("hero");
    Bot Bot => Get<Bot>("bot");
    void Duel() => Call("Duel", SpecialType.none, SpecialType.none);
    CollisionEffectsController Shot(float damage, Ragdoll.Targets.Target from, DamagebleType type = DamagebleType.Gun) =>
        (CollisionEffectsController)Call("Shot", damage, from, type);
    void Hit(Component projectile, Health target) => Call("Hit", projectile, target);
    static void NoErrors() => Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));

    // Today's quests count the kill stats; the one-more-chance offer is not waiting.
    static QuestStatus Quest(DailyStatName stat)
    {
        if (DailyQuestData.Instance == null)
        {
            DailyQuestData.Instance = ScriptableObject.CreateInstance<DailyQuestData>();
            var offer = new GameObject("Offer");
            offer.SetActive(false);
            CustomOffer.instance = offer.AddComponent<CustomOffer>();
        }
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
        DailyQuestData.Instance = null;
        Duel();
        var trap = Quest(DailyStatName.killWithTrap);
        Hit(Shot(50, Hero.current), Bot);
        Hit(Shot(trapDamage, null, DamagebleType.Traps), Bot);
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
        Engine.Build(() =>
        {
            Call("Controls");
            hero = (Player)Call("MakePlayer", "Hero", 0f, 8, SpecialType.none, false);
            bot = (Bot)Call("MakeBot", "Bot", 3f, 9, SpecialType.none);
            gun = (GunController)Call("MakeGun", asset, new Vector2(0.5f, 0.5f), "Pistol", false);
        });
        Engine.Step();
        gun.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Engine.Run(0.05f);
        var withGun = Quest(DailyStatName.killWithGun);
        var byGun = Quest(DailyStatName.killedByGun);

        Health victim = heroKills ? bot : hero;
        var killer = heroKills ? hero.current : bot.current;
        Hit(Shot(60, killer), victim);
        Hit(Shot(60, killer), victim);
        Engine.Step();

        Assert.False(victim.Alive());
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
        Messenger<bool>.AddListener("winPanel", b => told.Add("win"));
        Messenger<bool>.AddListener("losePanel", b => told.Add("lose"));
        Hit(Shot(100, Hero.current), Bot);
        Engine.Step();
        if (heroDiesAfter)
            Hit(Shot(100, null, DamagebleType.Traps), Hero);
        else
            Hit(Shot(10, Hero.current), Bot);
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
        life.lifeTime = 0.3f;
        var asset = (GunObject)Call("Asset", bullet, GunObject.type.noCooldown);
        asset.fireRate = 2;
        UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, true).BulletLifeTime = bonus;
        Call("HeroWithGun", asset, null);
        var stick = Get<DualJoystickTouchContoller>("dual").rightJoystick;

        stick.OnPointerDown(new PointerEventData(null) { position = new Vector2(30, 0) });
        Engine.Run(0.1f);
        Assert.Single(Object.FindObjectsOfType<CollisionEffectsController>());
        stick.OnPointerUp(new PointerEventData(null));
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
        hero.gunPos.enabled = canTake;

        gun.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Engine.Run(1f);

        Assert.Equal(canTake, hero.gunPos.hasGun);
        Assert.Equal(!canTake, gun.notTakenEffect.isPlaying);
        Assert.True(gun.gameObject.activeSelf);
        NoErrors();
        // A refused touch leaves the gun free: the fighter takes it once it can.
        hero.gunPos.enabled = true;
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
        AudioManager.instance.audioFiles.trapAudio.Add(new TrapAudioFiles { type = TrapsType.Saw });
        var saw = Shot(0, null).gameObject;
        Object.DestroyImmediate(saw.GetComponent<CollisionEffectsController>());
        saw.SetActive(false);
        var trap = saw.AddComponent<NonBulletCon>();
        trap.effectsList = (ImpactEffectsList)Call("Impact", 10f, DamagebleType.Traps);
        trap.effectsList.trapsType = TrapsType.Saw;
        trap.effectsList.playAudio = playAudio;
        saw.SetActive(true);
        Hit(trap, Bot);
        Engine.Step();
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
        go.SetActive(false);
        var zone = go.AddComponent<AntiGrav>();
        var trigger = go.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        var data = (BoostData)Call("Boosts");
        data.antigravityWorkTime = workTime;
        void Set(string field, object value) => Call("Set", zone, field, value);
        Set("data", data);
        Set("trigger", trigger);
        Set("col", go.AddComponent<BoxCollider2D>());
        Set("rb", go.AddComponent<Rigidbody2D>());
        Set("sRenderer", go.AddComponent<SpriteRenderer>());
        Set("effect", go.AddComponent<ParticleSystem>());
        go.SetActive(true);
        var crate = new GameObject("Crate").AddComponent<Rigidbody2D>();
        var box = crate.gameObject.AddComponent<BoxCollider2D>();

        zone.SendMessage("OnCollisionEnter2D", (Collision2D)Call("Contact", Hero.GetComponent<Collider2D>(), null, (Vector2)Hero.transform.position, Vector2.up));
        zone.SendMessage("OnTriggerEnter2D", box);
        Engine.Run(workTime - 0.1f);
        Assert.Equal(-0.2f, crate.gravityScale);
        Engine.Run(0.2f);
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
        go.SetActive(false);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        go.AddComponent<TrailRenderer>();
        go.AddComponent<ProjectileRotation>();
        var fuse = go.AddComponent<ExplosionCon>();
        fuse.effectsList = (ImpactEffectsList)Call("Impact", 10f, DamagebleType.Gun);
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
}
