/*
 * Exercises the bot AI, the path-finding grid, bot spawning and waypoint movers by building small
 * scenes with the Engine harness and running simulated time. The constructor runs before every
 * test: it resets Engine, names the layers, clears Messenger's table, marks a started bot game and
 * installs a GlobalController whose LevelSettings use the layer constants below; Dispose clears
 * the two game flags. The static helpers wire a floor and grid, a bot, a standing player and a gun
 * by hand. The tests create these inside Engine.Build, prod them with SendMessage or EventManager
 * calls, step time, then assert commander state, joystick, velocity and positions, and most end
 * with NoExceptions, which fails on any logged exception.
 */
using System;
using System.Linq;
using System.Reflection;
using ArtificialIntelligence;
using ArtificialIntelligence.Commands;
using ArtificialIntelligence.Data;
using ArtificialIntelligence.Events;
using ArtificialIntelligence.Path;
using ArtificialIntelligence.Raycasting;
using ArtificialIntelligence.Sight;
using ArtificialIntelligence.Targeting;
using ArtificialIntelligence.BotDatabase;
using Person;
using Person.Helpers;
using Ragdoll.Boosts;
using Ragdoll.HealthSystem;
using Ragdoll.Settings;
using Ragdoll.Targets;
using Ragdoll.Upgrades;
using UnityEngine;
using Xunit;
using Grid = ArtificialIntelligence.Path.Grid;

public class BotJobTests : IDisposable
{
    /// <summary>
    /// Layer numbers: each is the position of its name in the Engine.SetLayers call, and masks are
    /// built from them as 1 &lt;&lt; layer, so Wall gives 1024.
    /// </summary>
    const int Body = 8, Ground = 9, Wall = 10, Crate = 11;

    public BotJobTests()
    {
        Engine.Reset();
        Engine.SetLayers("Default", null, null, null, null, "UI", null, null, "Body", "Ground", "Wall", "Crate");
        // eventTable is static, so without this the listeners registered by an earlier test would
        // still be in it.
        Messenger.eventTable.Clear();
        StaticSettings.IsThisGameThisBot = true;
        StaticSettings.IsGameStarted = true;
        StaticSettings.botCount = 1;
        var settings = ScriptableObject.CreateInstance<LevelSettings>();
        // Layers 12 and 13 are where BotCustomizerSpawnsTheSavedSkinsBots expects its second and
        // third bots.
        settings.layerMask = new LayerSetup { walkableLayer = 1 << Ground, bodyLayerMask = 1 << Body, bodyLayer = Body, secondEnemyBodyLayer = 12, secondBodyLayer = 13 };
        var global = new GameObject("Global");
        // Deactivated before the component is added; the tests use the controller only as
        // GlobalController.instance holding gameSettings.
        global.SetActive(false);
        GlobalController.instance = global.AddComponent<GlobalController>();
        GlobalController.instance.gameSettings = settings;
        new GameObject("Audio").AddComponent<AudioManager>().enabled = false;
    }

    public void Dispose()
    {
        // Only these two flags are cleared; the other statics the constructor sets are simply
        // overwritten by the next test's constructor.
        StaticSettings.IsThisGameThisBot = StaticSettings.IsGameStarted = false;
    }

    /// <summary>
    /// Writes an instance field by name through reflection, public or not; GetField returns null
    /// for an unknown name, so a typo ends in a NullReferenceException, and private fields declared
    /// only on a base class are not found.
    /// </summary>
    static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        // False keeps the child's local position at zero, so it starts at the parent's position.
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    static BoxCollider2D Box(string name, int layer, Vector2 at, Vector2 size)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.position = at;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        return box;
    }

    // A bot level: a 20 x 10 grid round the origin over a floor at y -5.
    static Grid Level()
    {
        // Centre y -5.5 and height 1 put the floor's top at y -5; its 40 width reaches beyond the
        // 20-wide grid on both sides.
        Box("Floor", Ground, new Vector2(0, -5.5f), new Vector2(40, 1));
        var grid = new GameObject("A*").AddComponent<Grid>();
        grid.unwalkableMask = 1 << Wall;
        grid.gridWorldSize = new Vector2(20, 10);
        // With radius 0.5 the nodes are one unit across, so this 20 x 10 area holds 20 columns and
        // 10 rows.
        grid.nodeRadius = 0.5f;
        grid.walkableRegions = new Grid.TerrainType[0];
        grid.triggerLayers = 1 << Crate;
        // The pickup tests count on this Database learning of items that land on the floor.
        new GameObject("Database").AddComponent<Database>();
        return grid;
    }

    // The bot prefab's parts as the scene holds them (inside Engine.Build).
    static Bot MakeBot(GameObject root, Vector2 at, AIEasy difficulty)
    {
        // Body matches bodyLayer and bodyLayerMask in the constructor's LayerSetup.
        root.layer = Body;
        root.transform.position = at;
        var target = root.AddComponent<Target>();
        target.type = CharacterType.Bot;
        var chest = root.AddComponent<Rigidbody2D>();
        var sprite = root.AddComponent<SpriteRenderer>();
        var elbow = root.AddComponent<HingeJoint2D>();
        Child<Mark>(root, "Mark").target = root.transform;
        var gunPos = root.AddComponent<GunPosition>();
        gunPos.type = CharacterType.Bot;
        gunPos.enabled = false;
        var sight = root.AddComponent<FieldOfView>();
        sight.EyePoint = root.transform;
        sight.obstacleMask = 1 << Wall;
        var rays = root.AddComponent<RaycastObjects>();
        rays.leftPoint = rays.rightPoint = root.transform;
        // Walls and crates: (1 << 10) | (1 << 11) = 1024 + 2048 = 3072, while the FieldOfView
        // above has only walls in its mask.
        rays.obstacleMask = (1 << Wall) | (1 << Crate);
        var commander = root.AddComponent<MainCommander>();
        commander.assetManager = new AIAssetManager { asset = difficulty };
        var bot = root.AddComponent<Bot>();
        bot.legs = new LegsAnimation { leftLeg = Child<Rigidbody2D>(root, "LegL"), rightLeg = Child<Rigidbody2D>(root, "LegR") };
        bot.iAnimation = new Bot.IAnimationProperties { spritesToFlip = new[] { sprite }, transformToFlip = new Transform[0], elbowJoints = new[] { elbow }, kneeJoints = new HingeJoint2D[0] };
        bot.iBalance = new Bot.IBalanceProperties { chestRb = chest };
        Set(bot, "iMove", new Bot.IMoveProperties { legsSJ = new SpringJoint2D[0] });
        // botDebug's type is read from the field itself, and CreateInstance with true also accepts
        // a non-public parameterless constructor, so the test never names that type.
        Set(bot, "botDebug", Activator.CreateInstance(typeof(Bot).GetField("botDebug", BindingFlags.Instance | BindingFlags.NonPublic).FieldType, true));
        bot.deathEffect = new GameObject("Death");
        bot.deathEffect.transform.SetParent(root.transform);
        // Only the chest is listed as a body rigidbody; the leg bodies are children reached
        // through legs.
        bot.bodyRB = new[] { chest };
        bot.current = target;
        bot.gunPos = gunPos;
        bot.targeting = root.AddComponent<TargetingSystem>();
        bot.commander = commander;
        bot.sight = sight;
        bot.raycastObjects = rays;
        return bot;
    }

    // The player the bot fights, as FightTests builds one: it only stands there.
    static Player MakePlayer(Vector2 at, float health)
    {
        var root = new GameObject("Player") { layer = Body, tag = "Player" };
        root.transform.position = at;
        root.AddComponent<Photon.Pun.PhotonView>();
        var target = root.AddComponent<Target>();
        target.type = CharacterType.Player;
        var player = root.AddComponent<Player>();
        player.current = target;
        player.health = health;
        player.iBalance = new Player.IBalanceProperties { chestRb = root.AddComponent<Rigidbody2D>() };
        player.iMove = new Player.IMoveProperties { legsSJ = new SpringJoint2D[0] };
        player.inputManager = root.AddComponent<Managers.InputManager>();
        player.gunPos = root.AddComponent<GunPosition>();
        // The chained assignment disables Player, its InputManager and its GunPosition together,
        // so the player never moves or aims by itself.
        player.enabled = player.inputManager.enabled = player.gunPos.enabled = false;
        return player;
    }

    static AIEasy Difficulty(int games = 0)
    {
        var d = ScriptableObject.CreateInstance<AIEasy>();
        // gameWithBotPlayed is the count the armed-bot test varies: 0 must give exact aim, 20 the
        // difficulty's error.
        d.gameWithBotPlayed = games;
        return d;
    }

    static GunController MakeGun(Vector2 at, WeaponType type)
    {
        var go = new GameObject("Gun");
        go.transform.position = at;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Rigidbody2D>();
        var gun = go.AddComponent<GunController>();
        gun.notTakenEffect = Child<ParticleSystem>(go, "NotTaken");
        gun.asset = ScriptableObject.CreateInstance<GunObject>();
        gun.asset.weaponType = type;
        gun.disableAfterSpawn = false;
        return gun;
    }

    /// <summary>
    /// Joins every distinct log line containing "Exception" and compares the result with the empty
    /// string, so a clean log passes and a failure prints the offending lines.
    /// </summary>
    static void NoExceptions() => Assert.Equal("", string.Join("\n", Engine.Log.Where(l => l.Contains("Exception")).Distinct()));

    // ---- the bot's commander ----

    [Theory]
    [InlineData(6f)]
    [InlineData(-6f)]
    public void BotGoesForTheGunItKnowsOfThenWalksToIt(float gunX)
    {
        Bot bot = null;
        GunController gun = null;
        BoxCollider2D floor = null;
        Engine.Build(() =>
        {
            Level();
            // Looked up inside Build, right after Level creates it, so the test can later pass it
            // as the collider the gun lands on.
            floor = GameObject.Find("Floor").GetComponent<BoxCollider2D>();
            bot = MakeBot(new GameObject("Bot"), new Vector2(0, -3), Difficulty());
            MakePlayer(new Vector2(8, -3), 100);
            gun = MakeGun(new Vector2(gunX, -4), WeaponType.Pistol);
        });
        // The gun lands on the floor: the database learns of it.
        gun.gameObject.SendMessage("OnTriggerEnter2D", floor);

        Engine.Run(1f);

        Assert.Equal(Command.GunSearch, bot.commander.commandType);
        Assert.Equal(gun, bot.commander.hashedGun);
        Assert.True(bot.IsPathFollow());
        // With the gun at x 6 the chest must move right, sign +1; at -6 it moves left, and only
        // then is the sprite flipped.
        Assert.Equal(Mathf.Sign(gunX), Mathf.Sign(bot.iBalance.chestRb.velocity.x));
        Assert.Equal(gunX < 0, bot.iAnimation.spritesToFlip[0].flipX);
        NoExceptions();
    }

    // A bot with a machine gun in hand (the pickup's event gives it its gun) fights the player.
    Bot ArmedBotFacing(Vector2 playerAt, int gamesPlayed, bool wallBetween, out Player player)
    {
        Bot bot = null;
        Player p = null;
        GunController gun = null;
        Engine.Build(() =>
        {
            Level();
            // The wall stands halfway to the player, at x 3 for a player at 6, and its 2-unit
            // height centred on y -3 covers y -4 to -2, round both bot and player.
            if (wallBetween)
                Box("Wall", Wall, new Vector2(playerAt.x / 2, -3), new Vector2(0.2f, 2));
            bot = MakeBot(new GameObject("Bot"), new Vector2(0, -3), Difficulty());
            p = MakePlayer(playerAt, 100);
            gun = MakeGun(new Vector2(0, -3), WeaponType.MachineGun);
        });
        // The count of bot games this player has played, as saved.
        LoadManager.SaveBinary(Difficulty(gamesPlayed), "AIEasy", Application.persistentDataPath + "/");
        // The bot was built with a zero-games difficulty; the later assertions show it aims by the
        // saved count instead.
        Engine.Step();
        bot.gunPos.hasGun = true;
        EventManager.OnTargetGetGun(gun, bot.current);
        player = p;
        return bot;
    }

    [Theory]
    [InlineData(6f, 0, false)]   // a new player's bot aims exactly
    [InlineData(-6f, 20, false)] // after ten bot games it aims with the difficulty's error
    [InlineData(6f, 0, true)]    // a wall hides the player: the bot holds fire
    public void ArmedBotAttacksAndFiresAtWhatItSees(float playerX, int games, bool wall)
    {
        var bot = ArmedBotFacing(new Vector2(playerX, -3), games, wall, out Player player);

        Engine.Run(1.5f);

        Assert.Equal(Command.Attack, bot.commander.commandType);
        Assert.Equal(player.current, bot.commander.targetForCombat);
        // exact points straight at the player: (-1, 0) for a player at -6.
        Vector2 aim = bot.gunPos.joystick, exact = new Vector2(Mathf.Sign(playerX), 0);
        // A hidden player leaves the joystick at zero; up to 10 games the aim is exact; beyond
        // that it must be within 0.1 of exact on each axis yet not equal to it, so an error of
        // zero fails.
        if (wall)
            Assert.Equal(Vector2.zero, aim);
        else if (games <= 10)
            Assert.Equal(exact, aim);
        else
            Assert.True(Mathf.Abs(aim.x - exact.x) <= 0.1f && Mathf.Abs(aim.y) <= 0.1f && aim != exact);
        NoExceptions();
    }

    [Theory]
    [InlineData(2f, true)]
    [InlineData(-2f, true)]
    [InlineData(8f, false)]
    public void UnarmedBotPunchesOnlyWithinReach(float playerX, bool punches)
    {
        Bot bot = null;
        Engine.Build(() =>
        {
            Level();
            bot = MakeBot(new GameObject("Bot"), new Vector2(0, -3), Difficulty());
            MakePlayer(new Vector2(playerX, -3), 100);
        });

        Engine.Run(1.5f);

        Assert.Equal(Command.Attack, bot.commander.commandType);
        // Players at x 2 and -2 are punched, the joystick pointing at them; one at 8 is out of
        // reach, so the reach lies between 2 and 8 units.
        Assert.Equal(punches ? new Vector2(Mathf.Sign(playerX), 0) : Vector2.zero, bot.gunPos.joystick);
    }

    [Theory]
    [InlineData(100f, 50f, "Far")]  // the far one is weaker: the weakest
    [InlineData(50f, 100f, "Near")] // the near one is also the weakest
    public void BotPicksTheClosestIfWeakestElseTheWeakest(float nearHealth, float farHealth, string expected)
    {
        Bot bot = null;
        Engine.Build(() =>
        {
            Level();
            bot = MakeBot(new GameObject("Bot"), new Vector2(0, -3), Difficulty());
            // Near is 3 units from the bot and Far 8, so which one is chosen depends only on their
            // health.
            MakePlayer(new Vector2(3, -3), nearHealth).name = "Near";
            MakePlayer(new Vector2(-8, -3), farHealth).name = "Far";
        });
        bot.gunPos.hasGun = true;

        Engine.Run(1f);

        Assert.Equal(expected, bot.commander.targetForCombat.name);
    }

    [Theory]
    [InlineData(1.5f, true)]  // the crate is within half the ray: jump
    [InlineData(4.5f, false)]
    public void BotJumpsWhereRaycastObjectsSeesAnObstacle(float crateX, bool jumps)
    {
        Bot bot = null;
        Engine.Build(() =>
        {
            Level();
            // A unit crate on the bot's line, 1.5 or 4.5 units ahead on the way to the player at x
            // 8.
            Box("Crate", Crate, new Vector2(crateX, -3), Vector2.one);
            bot = MakeBot(new GameObject("Bot"), new Vector2(0, -3), Difficulty());
            MakePlayer(new Vector2(8, -3), 100);
        });

        Engine.Run(0.6f);

        Assert.Equal(jumps, bot.IsBotJumping());
        // In both cases the bot is walking right, toward the player, whether or not it jumps.
        Assert.True(bot.iBalance.chestRb.velocity.x > 0);
    }

    // The player takes what the bot was heading for; the bot gives it up.
    [Theory]
    [InlineData("FirstAid")]
    [InlineData("Gun")]
    public void BotStopsSeekingWhatThePlayerTook(string item)
    {
        Bot bot = null;
        Player player = null;
        GunController gun = null;
        FirstAid kit = null;
        Engine.Build(() =>
        {
            Level();
            bot = MakeBot(new GameObject("Bot"), new Vector2(0, -3), Difficulty());
            player = MakePlayer(new Vector2(8, -3), 100);
            gun = MakeGun(new Vector2(-6, -4), WeaponType.Pistol);
            kit = new GameObject("Kit").AddComponent<FirstAid>();
            kit.transform.position = new Vector2(-5, -4);
        });
        Engine.Step();
        bot.health = 30;
        // Armed for the first-aid case, so the gun is no lure and the low health of 30 sends the
        // bot for the kit; unarmed for the gun case, where the gun wins over the kit.
        bot.gunPos.hasGun = item == "FirstAid";
        var floor = GameObject.Find("Floor").GetComponent<BoxCollider2D>();
        // Both items land on the floor, so the bot knows of both before it chooses.
        gun.gameObject.SendMessage("OnTriggerEnter2D", floor);
        kit.gameObject.SendMessage("OnTriggerEnter2D", floor);
        Engine.Run(1f);
        Assert.Equal(item == "Gun" ? Command.GunSearch : Command.FirstAidKitSearch, bot.commander.commandType);

        // The player picks it up (what GunController and FirstAid raise then).
        if (item == "Gun")
        {
            EventManager.OnRaisedGun(gun);
            EventManager.OnTargetGetGun(gun, player.current);
        }
        else
            EventManager.OnRaisedFirstAid(kit, player.current);
        // A tenth of a second is enough for the bot to drop the item and turn on the player.
        Engine.Run(0.1f);

        Assert.Equal(Command.Attack, bot.commander.commandType);
        Assert.Equal(player.current, bot.commander.targetForCombat);
        // Both remembered items are cleared, not only the one taken.
        Assert.Null(bot.commander.hashedGun);
        Assert.Null(bot.commander.hashedFirstAidKit);
    }

    // A shield the bot knows of, nearer than its foe: the bot heads for it, and gives it up when the player takes it.
    [Fact]
    public void BotGoesForAShieldUntilThePlayerTakesIt()
    {
        Bot bot = null;
        Player player = null;
        ShieldBoost pickup = null;
        Engine.Build(() =>
        {
            Level();
            bot = MakeBot(new GameObject("Bot"), new Vector2(0, -3), Difficulty());
            player = MakePlayer(new Vector2(8, -3), 100);
            // The player needs a collider so it can be passed as the one entering the pickup
            // below.
            player.gameObject.AddComponent<BoxCollider2D>();
            var shield = new GameObject("Shield").AddComponent<Shield>();
            shield.transform.position = new Vector2(-3, -4);
            pickup = shield.gameObject.AddComponent<ShieldBoost>();
            // bdata and shield are private fields of ShieldBoost, filled by reflection.
            Set(pickup, "bdata", ScriptableObject.CreateInstance<BoostData>());
            Set(pickup, "shield", shield);
        });
        UpgradesData.Instance = ScriptableObject.CreateInstance<UpgradesData>();
        Engine.Step();
        pickup.SendMessage("OnTriggerEnter2D", GameObject.Find("Floor").GetComponent<BoxCollider2D>());
        Engine.Run(1f);
        Assert.Equal(Command.ShieldSearch, bot.commander.commandType);
        // The shield at x -3 lies left of the bot while the player is at 8, so a leftward chest
        // velocity shows the bot heads for the shield.
        Assert.True(bot.iBalance.chestRb.velocity.x < 0);

        // The player's collider entering the pickup stands for the player taking the shield.
        pickup.SendMessage("OnTriggerEnter2D", player.GetComponent<Collider2D>());
        Engine.Run(0.1f);

        Assert.Equal(Command.Attack, bot.commander.commandType);
        Assert.Null(bot.commander.hashedShield);
        NoExceptions();
    }

    // ---- path finding: the grid built from the level, placed anywhere ----

    [Theory]
    [InlineData(0f, 0f)]
    [InlineData(10f, 5f)]
    [InlineData(3.7f, 0.8f)]
    [InlineData(0f, 0f, 22f)]
    public void GridBuildsFromTheLevelAndNodeTriggersCloseNodes(float gx, float gy, float width = 20)
    {
        // at shifts every object and the grid itself, including the fractional (3.7, 0.8), so the
        // checks below use offsets from it; the fourth case only changes the final width to 22.
        var at = new Vector2(gx, gy);
        Grid grid = null;
        Engine.Build(() =>
        {
            // Centre y -0.8 and height 8.6 run the wall from -5.1 to 3.5, leaving the node at 4.5
            // as the gap over it that the crate checks close.
            Box("Wall", Wall, at + new Vector2(0.5f, -0.8f), new Vector2(0.2f, 8.6f));
            // Layer 14 has no name; it is the mud region to which walkableRegions gives a penalty
            // of 49.
            Box("Mud", 14, at + new Vector2(-7, -4.5f), new Vector2(2, 1));
            grid = new GameObject("A*").AddComponent<Grid>();
            grid.transform.position = at;
            grid.unwalkableMask = 1 << Wall;
            grid.gridWorldSize = new Vector2(20, 10);
            grid.nodeRadius = 0.5f;
            grid.walkableRegions = new[] { new Grid.TerrainType { terrainMask = 1 << 14, terrainPenalty = 49 } };
            grid.triggerLayers = 1 << Crate;
            // The editor's "regenerate grid" tick, saved with the scene.
            Set(grid, "regenerateGrid", true);
            // SendMessage calls the grid's OnValidate as the editor does after the tick is set.
            grid.SendMessage("OnValidate");
            // Widened after, without regenerating the triggers: the outer columns have none.
            grid.gridWorldSize = new Vector2(width, 10);
            // Not serialized: the saved scene loads without it.
            Set(grid, "walkableRegionsDictionary", new System.Collections.Generic.Dictionary<int, int>());
        });
        // Every trigger made by the regeneration must still hold its node after the widening and
        // the emptied dictionary.
        Assert.All(UnityEngine.Object.FindObjectsOfType<NodeTrigger>(), t => Assert.NotNull(t.node));
        Node Node(float x, float y) => grid.NodeFromWorldPoint(at + new Vector2(x, y));
        // Start and goal sit on the bottom row, 6 units either side of the wall, so any path must
        // climb over it.
        Vector3 from = at + new Vector2(-6, -4.5f), to = at + new Vector2(6, -4.5f);

        Assert.False(Node(0.5f, -1).walkable);
        Assert.True(Node(0.5f, 4.5f).walkable);
        // Node centres follow the grid's transform: the top-row node above the wall is centred at
        // at + (0.5, 4.5).
        Assert.Equal(at + new Vector2(0.5f, 4.5f), (Vector2)Node(0.5f, 4.5f).worldPosition);
        // Blurred: the mud's penalty and the wall's spread round them, fading with distance.
        Assert.True(Node(-7, -4.5f).movementPenalty > Node(-4, -4.5f).movementPenalty);
        // The node at 1.5 neighbours the wall, while the one at 5 is far from it.
        Assert.True(Node(1.5f, 0).movementPenalty > Node(5, 0).movementPenalty);
        Assert.True(Pathfinding.FindPath(grid, from, to, out Vector3[] waypoints));
        // The path reaches the top row, y at.y + 4.5, which is the only opening over the wall.
        Assert.True(waypoints.Max(p => p.y) >= at.y + 4.5f);

        // A crate falls into the one-node gap above the wall: no way through, until it leaves.
        var crate = Box("Crate", Crate, at + new Vector2(0.5f, 4.5f), Vector2.one);
        // Names give column and row: from the grid's left edge x 0.5 is 10.5 units in and y 4.5 is
        // 9.5 up from the bottom, so column 10, row 9.
        var trigger = GameObject.Find("Node Trigger (10 9)");
        trigger.SendMessage("OnTriggerEnter2D", crate);
        Assert.False(Pathfinding.FindPath(grid, from, to, out _));
        trigger.SendMessage("OnTriggerExit2D", crate);
        Assert.True(Pathfinding.FindPath(grid, from, to, out _));
        // Two crates in the gap: it opens only when both have left.
        var crate2 = Box("Crate 2", Crate, at + new Vector2(0.5f, 4.5f), Vector2.one);
        trigger.SendMessage("OnTriggerEnter2D", crate);
        trigger.SendMessage("OnTriggerEnter2D", crate2);
        // One crate leaves but the other still holds the node.
        trigger.SendMessage("OnTriggerExit2D", crate);
        Assert.False(Pathfinding.FindPath(grid, from, to, out _));
        trigger.SendMessage("OnTriggerExit2D", crate2);
        Assert.True(Pathfinding.FindPath(grid, from, to, out _));
        NoExceptions();
    }

    // ---- bot matches ----

    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void BotCustomizerSpawnsTheSavedSkinsBots(int count)
    {
        // Seeding with count makes the random skin pick the same on every run of each case.
        UnityEngine.Random.InitState(count);
        BotCustomizer customizer = null;
        Engine.Build(() =>
        {
            Level();
            MakePlayer(new Vector2(8, -3), 100);
            var prefabs = new System.Collections.Generic.List<BotStruct>();
            foreach (UnityEngine.UI.Extensions.CharacterStore.HeroType type in Enum.GetValues(typeof(UnityEngine.UI.Extensions.CharacterStore.HeroType)))
                prefabs.Add(new BotStruct { heroType = type, botPrefab = MakeBot(Engine.Prefab("Bot " + type), Vector2.zero, Difficulty()) });
            customizer = new GameObject("BotCustomizer").AddComponent<BotCustomizer>();
            Set(customizer, "allBots", prefabs);
            // Spawn points at x -6, -2 and 2, all at y -3.
            Set(customizer, "points", Enumerable.Range(0, 3).Select(i => new GameObject("Spawn " + i) { transform = { position = new Vector3(-6 + 4 * i, -3) } }.transform).ToArray());
        });
        // The launcher picks the bot's skin before the level loads.
        StaticSettings.botCount = count;
        BotSkinManager.SetRandomBotObject();
        var skin = BotSkinManager.GetBotObject().currentBot.characterType;

        Engine.Step();

        var bots = UnityEngine.Object.FindObjectsOfType<Bot>();
        Assert.Equal(count, bots.Length);
        // Spawned bots are clones of the prefab whose type matches the skin picked above.
        Assert.Equal("Bot " + skin + "(Clone)", bots[0].name);
        Assert.Equal(new Vector3[] { new Vector3(-6, -3), new Vector3(-2, -3), new Vector3(2, -3) }.Take(count), bots.Select(b => b.transform.position));
        // Bots take Body, 12 and 13 in spawn order, the layers set in the constructor's
        // LayerSetup.
        Assert.Equal(new[] { Body, 12, 13 }.Take(count), bots.Select(b => b.gameObject.layer));
        Engine.Run(1f);
        Assert.All(bots, b => Assert.Equal(Command.Attack, b.commander.commandType));
        NoExceptions();
    }

    // ---- level objects: waypoint movers, A(0,0) B(2,2) C(4,0), 5 units a second; arrival within 0.1 ----

    [Theory]
    [InlineData(MoveMode.moveBackOnStart, false)]
    [InlineData(MoveMode.thereAndBack, false)]
    [InlineData(MoveMode.thereAndTeleport, false)]
    [InlineData(MoveMode.thereAndDisable, false)]
    [InlineData(MoveMode.pingPong, false)]
    [InlineData(MoveMode.moveBackOnStart, true)]
    [InlineData(MoveMode.thereAndBack, true)]
    [InlineData(MoveMode.thereAndTeleport, true)]
    [InlineData(MoveMode.thereAndDisable, true)]
    [InlineData(MoveMode.pingPong, true)]
    public void WaypointMoversRunEachModeAfterStartSpawn(MoveMode mode, bool physics)
    {
        GameObject platform = null;
        Engine.Build(() =>
        {
            var points = new[] { Vector2.zero, new Vector2(2, 2), new Vector2(4, 0) }
                .Select(p => new GameObject("WP") { transform = { position = p } }.transform).ToList();
            platform = new GameObject("Platform");
            var body = platform.AddComponent<Rigidbody2D>();
            var moverObject = new GameObject("Mover");
            if (physics)
            {
                var m = moverObject.AddComponent<WayPointPhysicsMover>();
                m.platform = body; m.myWaypoints = points; m.mode = mode; m.buttons = new OnOffButton[0]; m.waitAtWaypointTime = 0.1f;
            }
            else
            {
                var m = moverObject.AddComponent<WaypointMover>();
                m.platform = platform; m.myWaypoints = points; m.mode = mode; m.buttons = new OnOffButton[0]; m.waitAtWaypointTime = 0.1f;
            }
        });
        Engine.Run(0.5f);
        // Half a second passes without startSpawn and the platform stays at A.
        Assert.Equal(Vector3.zero, platform.transform.position);

        Messenger.Broadcast("startSpawn");
        bool reachedC = false, backViaB = false, direct = false;
        for (int i = 0; i < 300; i++)
        {
            Engine.Step();
            Vector2 p = platform.transform.position;
            // x past 3.5 means the platform came within half a unit of C.
            reachedC |= p.x > 3.5f;
            // Counted only after C, so passing B on the way out does not count.
            backViaB |= reachedC && Vector2.Distance(p, new Vector2(2, 2)) < 0.1f;
            // (2, 0) lies on the straight line from C back to A, off the A-B-C path, so only a
            // direct return passes it.
            direct |= Vector2.Distance(p, new Vector2(2, 0)) < 0.1f;
        }
        Vector3 end = platform.transform.position;
        Engine.Run(0.2f);
        // Positions are compared 0.2 seconds apart: any shift counts as still moving.
        bool moving = platform.transform.position != end;

        Assert.True(reachedC);
        // Teleport and disable end at C without travelling back, so they never pass B again; only
        // moveBackOnStart goes straight to A, and only it and pingPong keep moving.
        Assert.Equal(mode != MoveMode.thereAndTeleport && mode != MoveMode.thereAndDisable, backViaB);
        Assert.Equal(mode == MoveMode.moveBackOnStart, direct);
        Assert.Equal(mode == MoveMode.moveBackOnStart || mode == MoveMode.pingPong, moving);
        Assert.Equal(mode != MoveMode.thereAndDisable, platform.activeSelf);
        // These two modes finish at A: one by travelling back, the other by teleporting.
        if (mode == MoveMode.thereAndBack || mode == MoveMode.thereAndTeleport)
            Assert.True(end.magnitude < 0.1f);
        NoExceptions();
    }
}
