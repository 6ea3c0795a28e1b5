/*
 * Builds small scenes of level objects and tutorial triggers inside Engine.Build, then drives them
 * with direct SendMessage calls, Messenger broadcasts and Engine.Run or Step. The tests check
 * positions, flags, health and the engine log. The constructor resets the engine and the static
 * Messenger table and installs the global, audio, player and upgrade singletons; Dispose clears
 * the analytics singleton afterwards. Make and Box create a positioned GameObject with a
 * component, Platform wires a two-waypoint mover, and Hero and Gun assemble a standing player and
 * a pistol it can pick up. Most tests end with NoExceptions, which fails on any logged exception.
 */
using System.Linq;
using AnalyticsModule;
using Cinemachine;
using Managers;
using Person;
using Ragdoll.HealthSystem;
using Ragdoll.Targets;
using Ragdoll.Upgrades;
using UnityEngine;
using Xunit;
using DevToDev;

// Level objects (movers, moving platforms, buttons, the crab grenade) and the tutorial triggers, built as a
// level holds them, with the global settings the scene gives.
public class LevelObjectJobTests : System.IDisposable
{
    /// <summary>
    /// Body and Ground feed the masks set in the constructor, and Props lies outside both. Tutor is
    /// the only layer the GunPickUpTutor2 test shows firing.
    /// </summary>
    const int Body = 8, Ground = 9, Props = 10, Tutor = 31;

    public LevelObjectJobTests()
    {
        Engine.Reset();
        // The event table is static, so it is cleared to stop one test's listeners from hearing
        // the next test's "startSpawn" broadcasts.
        Messenger.eventTable.Clear();
        var settings = ScriptableObject.CreateInstance<LevelSettings>();
        settings.layerMask = new LayerSetup { walkableLayer = 1 << Ground, bodyLayerMask = 1 << Body, bodyLayer = Body };
        var global = new GameObject("Global");
        global.SetActive(false);
        GlobalController.instance = global.AddComponent<GlobalController>();
        GlobalController.instance.gameSettings = settings;
        // The audio manager exists but is disabled, so it runs no Update.
        new GameObject("Audio").AddComponent<AudioManager>().enabled = false;
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        UpgradesData.Instance = ScriptableObject.CreateInstance<UpgradesData>();
    }

    // The analytics singleton outlives Engine.Reset; "?." does not see a destroyed one.
    public void Dispose() => AnalyticsModuleManager.instance = null;

    /// <summary>
    /// Joins the distinct log lines that contain "Exception" and compares the result with an empty
    /// string, so a failure shows every such message at once.
    /// </summary>
    static void NoExceptions() => Assert.Equal("", string.Join("\n", Engine.Log.Where(l => l.Contains("Exception")).Distinct()));

    static T Make<T>(string name, Vector2 at, int layer = 0, Transform parent = null) where T : Component
    {
        var go = new GameObject(name) { layer = layer };
        // The parent is set before the position, so at is a world position even under a parent.
        go.transform.SetParent(parent);
        go.transform.position = at;
        // A component the object already has is reused, and a Transform is always present; this is
        // how Make<Transform> creates plain marker objects.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static BoxCollider2D Box(string name, Vector2 at, int layer, Vector2 size, Transform parent = null)
    {
        var box = Make<BoxCollider2D>(name, at, layer, parent);
        box.size = size;
        return box;
    }

    // ---- Mover and Rotator ----

    [Theory]
    [InlineData(Mover.MoveAxis.hor, false, 2f)]  // drifts on at Speed
    [InlineData(Mover.MoveAxis.vert, true, 2f)]  // goes to stopPoint and back to its start, again and again
    [InlineData(Mover.MoveAxis.hor, true, -2f)]  // the same the other way: stopPoint on the Speed side
    public void MoverWaitsItsDelayThenMovesAlongItsAxis(Mover.MoveAxis axis, bool stopAtPos, float speed)
    {
        Mover mover = null;
        Engine.Build(() =>
        {
            mover = Make<Mover>("Saw", new Vector2(1, 1));
            mover.delay = 0.5f;
            mover.axis = axis;
            mover.Speed = speed;
            // backSpeed is half of Speed with the opposite sign, and it is used for the return leg
            // when stopAtPos is set.
            mover.backSpeed = -speed / 2;
            mover.stopAtPos = stopAtPos;
            // 1 + sign(speed)·2 gives 3 for speed 2 and −1 for speed −2: two units from the start
            // on the side the mover heads.
            mover.stopPoint = 1 + Mathf.Sign(speed) * 2;
        });
        // 0.45 s is still inside the 0.5 s delay, so the mover must not have moved yet.
        Engine.Run(0.45f);
        Assert.Equal(new Vector3(1, 1), mover.transform.position);

        // Along reads the coordinate on the tested axis; across, below, reads the other
        // coordinate, which must stay at 1.
        float Along() => axis == Mover.MoveAxis.hor ? mover.transform.position.x : mover.transform.position.y;
        float stop = 1 + Mathf.Sign(speed) * 2, far = 1;
        bool back = false;
        // The drifting case expects 1 + speed·(6.45 − 0.5), which assumes 60 steps a second: 0.45
        // s plus 6 s run, minus the 0.5 s delay. For speed 2 that is 1 + 2·5.95 = 12.9.
        for (int i = 0; i < 6 * 60; i++)
        {
            Engine.Step();
            // far keeps the furthest point reached in the speed's direction. back records any step
            // where far had already reached stop and the mover was again within 0.1 of its start.
            far = speed > 0 ? Mathf.Max(far, Along()) : Mathf.Min(far, Along());
            back |= Mathf.Abs(far - stop) < 0.1f && Mathf.Abs(Along() - 1) < 0.1f;
        }
        float across = axis == Mover.MoveAxis.hor ? mover.transform.position.y : mover.transform.position.x;
        Assert.Equal(1f, across, 3);
        if (!stopAtPos)
            Assert.Equal(1 + speed * (6.45f - 0.5f), Along(), 1);
        else
        {
            Assert.Equal(stop, far, 1);
            Assert.True(back);
        }
    }

    [Theory]
    [InlineData(90f, 90f)]
    [InlineData(-45f, 315f)]
    public void RotatorTurnsAboutZByItsSpeedEachSecond(float speed, float after1s)
    {
        Rotator rotator = null;
        Engine.Build(() => (rotator = Make<Rotator>("Fan", Vector2.zero)).rotSpeed = speed);
        Engine.Run(1f);
        // eulerAngles.z reads in the 0–360 range, so −45 after one second shows as 315; precision
        // 0 allows rounding to whole degrees.
        Assert.Equal(after1s, rotator.transform.eulerAngles.z, 0);
        Assert.Equal(0f, rotator.transform.eulerAngles.x);
    }

    // ---- moving platforms, A(0,0) to B(4,0) after "startSpawn" ----

    static void Platform(out GameObject platform, OnOffButton[] buttons = null, bool whilePressed = false, bool physics = false)
    {
        // Make<Transform> yields bare objects at A(0,0) and B(4,0) that serve as the waypoints.
        var points = new[] { Vector2.zero, new Vector2(4, 0) }.Select(p => Make<Transform>("WP", p)).ToList();
        // The platform is a 3 × 0.5 box on the Ground layer, starting at A.
        platform = Box("Platform", Vector2.zero, Ground, new Vector2(3, 0.5f)).gameObject;
        platform.AddComponent<MovingPlatform>();
        buttons = buttons ?? new OnOffButton[0];
        // physics picks WayPointPhysicsMover, which is handed the platform's new Rigidbody2D;
        // otherwise WaypointMover gets the GameObject. Both go there and back at speed 2 and wait
        // 0.2 s at each waypoint.
        if (physics)
        {
            var m = Make<WayPointPhysicsMover>("Mover", Vector2.zero);
            m.platform = platform.AddComponent<Rigidbody2D>(); m.myWaypoints = points; m.mode = MoveMode.thereAndBack;
            m.buttons = buttons; m.moveWhilePressed = whilePressed; m.moveSpeed = 2; m.waitAtWaypointTime = 0.2f;
        }
        else
        {
            var m = Make<WaypointMover>("Mover", Vector2.zero);
            m.platform = platform; m.myWaypoints = points; m.mode = MoveMode.thereAndBack;
            m.buttons = buttons; m.moveWhilePressed = whilePressed; m.moveSpeed = 2; m.waitAtWaypointTime = 0.2f;
        }
    }

    [Theory]
    [InlineData("Player")] // the fighter's root
    [InlineData("Limb")]   // a ragdoll part under the fighter's root
    [InlineData("Crate")]  // a loose prop
    public void MovingPlatformCarriesWhatStandsOnItUntilItLeaves(string rider)
    {
        GameObject platform = null;
        Collider2D part = null;
        Transform carried = null;
        Engine.Build(() =>
        {
            // Only the crate rides a physics mover; the Player and Limb cases use the plain
            // WaypointMover.
            Platform(out platform, physics: rider == "Crate");
            var player = Box("Hero", new Vector2(0.5f, 0.5f), Body, Vector2.one);
            player.tag = "Player";
            player.gameObject.AddComponent<Rigidbody2D>();
            var limb = Box("Leg", new Vector2(0.5f, 0.3f), Body, new Vector2(0.2f, 0.4f), player.transform);
            var crate = Box("Crate", new Vector2(-0.5f, 0.5f), Props, Vector2.one);
            crate.gameObject.AddComponent<Rigidbody2D>();
            // part is the collider that touches the platform, and carried is the transform
            // expected to be reparented. For the limb case that is the fighter root tagged
            // "Player", not the limb.
            part = rider == "Player" ? player : rider == "Limb" ? limb : crate;
            carried = rider == "Crate" ? crate.transform : player.transform;
        });
        Vector3 start = carried.position;
        // The same Collision2D, with a downward contact at the touching part, is sent for the
        // enter and later for the exit.
        var contact = new Collision2D(part, platform.GetComponent<Collider2D>(), new ContactPoint2D(part.transform.position, Vector2.down));
        platform.SendMessage("OnCollisionEnter2D", contact);
        // The rider is on the platform while it still sits at A; the broadcast then starts the
        // mover.
        Messenger.Broadcast("startSpawn");
        Engine.Run(1f);

        Assert.Same(platform.transform, carried.parent);
        Vector3 moved = platform.transform.position;
        Assert.True(moved.x > 1.5f);
        // While parented, the rider moves exactly with the platform: its start position plus the
        // platform's offset from A(0,0).
        Assert.Equal(start + moved, carried.position);

        platform.SendMessage("OnCollisionExit2D", contact);
        Engine.Run(0.5f);
        Assert.Null(carried.parent);
        // After the exit the rider is unparented where it stands and keeps its world position,
        // while the platform moves on.
        Assert.Equal(start + moved, carried.position);
        Assert.NotEqual(moved, platform.transform.position);
        NoExceptions();
    }

    // A fast platform with a Rigidbody2D (0.32 a step, past the 0.1 window) stops on B, not around it, and comes back.
    [Fact]
    public void AFastBodyPlatformReachesItsWaypointAndComesBack()
    {
        GameObject platform = null;
        Engine.Build(() =>
        {
            Platform(out platform);
            platform.AddComponent<Rigidbody2D>();
            // FindObjectOfType reaches the WaypointMover that Platform created but did not return.
            Object.FindObjectOfType<WaypointMover>().moveSpeed = 16;
        });
        Messenger.Broadcast("startSpawn");
        Engine.Run(1.5f);
        // The platform must sit exactly at A after 1.5 s, so it reached B and came back rather
        // than overshooting either point.
        Assert.Equal(Vector3.zero, platform.transform.position);
        NoExceptions();
    }

    // ---- a button under the platform's mover: a body on it switches it on, 0.1 s after it leaves it is off ----

    [Theory]
    [InlineData(true, Body, true, false)]
    [InlineData(false, Body, true, true)]
    [InlineData(true, Body, false, true)]  // no sprites to swap: it still turns off
    [InlineData(true, Props, true, false)] // a crate does not press it
    public void OnOffButtonGatesThePlatformItSwitches(bool whilePressed, int layer, bool sprites, bool physics)
    {
        OnOffButton button = null;
        GameObject platform = null;
        // With sprites, on and off are two distinct sprites so Assert.Same can tell them apart;
        // without sprites, both are null.
        Sprite on = sprites ? Sprite.Create(null, default, default) : null, off = sprites ? Sprite.Create(null, default, default) : null;
        Collider2D foot = null;
        Engine.Build(() =>
        {
            button = Make<OnOffButton>("Button", new Vector2(-3, 0));
            button.gameObject.AddComponent<SpriteRenderer>().sprite = off;
            button.onSprite = on;
            button.offSprite = off;
            // The button goes into the mover's buttons, so the platform waits for it.
            Platform(out platform, new[] { button }, whilePressed, physics);
            foot = Box("Foot", new Vector2(-3, 0.2f), layer, Vector2.one);
        });
        Messenger.Broadcast("startSpawn");
        Engine.Run(0.5f);
        // Before any press the platform has not left A, even though "startSpawn" has been sent.
        Assert.Equal(Vector3.zero, platform.transform.position);

        button.SendMessage("OnTriggerEnter2D", foot);
        Engine.Run(0.6f);
        // Only a Body-layer collider presses the button; with Props it stays off and the platform
        // stays at A.
        bool pressed = layer == Body;
        Assert.Equal(pressed, button.isOn);
        Assert.Equal(pressed, platform.transform.position.x > 0.5f);
        if (pressed && sprites) Assert.Same(on, button.GetComponent<SpriteRenderer>().sprite);

        // A short gap in contact does not switch it off.
        button.SendMessage("OnTriggerExit2D", foot);
        Engine.Run(0.05f);
        button.SendMessage("OnTriggerStay2D", foot);
        // The 0.05 s gap is under the 0.1 s release delay, and the stay message renews the
        // contact.
        Engine.Run(0.2f);
        Assert.Equal(pressed, button.isOn);

        button.SendMessage("OnTriggerExit2D", foot);
        // 0.15 s after the last exit is past the 0.1 s delay, so the button is off and shows
        // offSprite, which is null when there are no sprites.
        Engine.Run(0.15f);
        Assert.False(button.isOn);
        Assert.Same(off, button.GetComponent<SpriteRenderer>().sprite);
        float x = platform.transform.position.x;
        Engine.Run(0.3f);
        // Only a press without whilePressed lets the platform keep moving after release. With
        // whilePressed it halts, and an unpressed button never started it.
        Assert.Equal(pressed && !whilePressed, platform.transform.position.x > x);
        NoExceptions();
    }

    // ---- Rick's teleport spots lie inside the level bounds, a level wholly off the origin too ----

    [Fact]
    public void RickTeleportSpotsLieInsideTheLevelBounds()
    {
        // specials is set to a fresh SpecialSetup before SpecialsCon is built.
        GlobalController.instance.gameSettings.specials = new SpecialSetup();
        SpecialsCon rick = null;
        Engine.Build(() =>
        {
            // The polygon spans 0–60 locally; placed at (100,100) it covers 100–160 in world
            // space. The asserted range, 105–155 in x and 110–155 in y, lies inside that square.
            var bounds = Make<PolygonCollider2D>("Bounds", new Vector2(100, 100), 2);
            bounds.tag = "levelBounds";
            bounds.points = new[] { Vector2.zero, new Vector2(60, 0), new Vector2(60, 60), new Vector2(0, 60) };
            // Rick starts at (130,130), the centre of the bounds.
            rick = Make<Health>("Rick", new Vector2(130, 130)).gameObject.AddComponent<SpecialsCon>();
            rick.specialType = SpecialType.Rick;
        });
        Engine.Run(1f);
        // rickPositions is private, so it is read by reflection, and the test depends on that
        // field's name and type.
        var spots = (System.Collections.Generic.List<Vector2>)typeof(SpecialsCon).GetField("rickPositions",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(rick);
        Assert.Equal(7, spots.Count);
        Assert.All(spots, p => Assert.True(p.x >= 105 && p.x <= 155 && p.y >= 110 && p.y <= 155, p.ToString()));
        NoExceptions();
    }

    // ---- the crab grenade: it walks along the ground towards its target and explodes on a body or on time ----

    [Theory]
    [InlineData(1.5f, "Body", false)]  // touches the fighter: it dies and blows up 0.4 s later
    [InlineData(-1.5f, "Body", true)]  // online the master sends the blast to every client
    [InlineData(-1.5f, "Wall", false)] // a wall is no reason: it blows up on its timer
    public void CrabWalksToItsTargetAndExplodes(float targetX, string touches, bool online)
    {
        // Online cases connect and create a room first, one step each, before anything is built.
        if (online)
        {
            Photon.Pun.PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            Photon.Pun.PhotonNetwork.CreateRoom("duel");
            Engine.Step();
        }
        CrabController crab = null;
        Health enemy = null;
        Collider2D wall = null;
        Engine.Build(() =>
        {
            Box("Floor", new Vector2(0, -0.5f), Ground, new Vector2(40, 1));
            wall = Box("Wall", new Vector2(-6, 1), Ground, new Vector2(1, 4));
            enemy = Box("Enemy", new Vector2(targetX, 0.5f), Body, Vector2.one).gameObject.AddComponent<Health>();
            enemy.gameObject.AddComponent<Target>().type = CharacterType.Bot;
            enemy.photonView = enemy.gameObject.AddComponent<Photon.Pun.PhotonView>(); // as a fighter's Start sets it
            enemy.current = enemy.GetComponent<Target>();

            // The crab and its child objects sit on layer 12, outside both the Body and Ground
            // masks.
            crab = Make<Rigidbody2D>("Crab", new Vector2(0, 0.2f), 12).gameObject.AddComponent<CrabController>();
            crab.gameObject.AddComponent<TrailRenderer>();
            crab.gameObject.AddComponent<Photon.Pun.PhotonView>();
            crab.gameObject.AddComponent<ProjectileRotation>();
            crab.trigger = crab.gameObject.AddComponent<CircleCollider2D>();
            crab.trigger.isTrigger = true;
            // A trigger child with radius 2 is the blast area handed to ExplosionCon.
            var blast = Make<CircleCollider2D>("Blast", Vector2.zero, 12, crab.transform);
            blast.radius = 2;
            blast.isTrigger = true;
            var explosion = crab.gameObject.AddComponent<ExplosionCon>();
            explosion.effectsList = ScriptableObject.CreateInstance<ImpactEffectsList>();
            explosion.effectsList.playAudio = false;
            // 40 damage: the enemy's health is asserted at 100 before the blast and 60 after, so
            // it is taken exactly once.
            explosion.effectsList.damage = 40;
            explosion.grenadeBodyTime = true;
            // Against the run times: after a body touch the blast lands within 0.95 s. On the wall
            // path the 2 s timer has not run out at 0.95 s and has by 2.15 s.
            explosion.timeToExplosion = 2;
            explosion.explosionCol = blast;
            explosion.explosionTime = 0.1f;
            explosion.startDamageDelay = 0.3f;
            crab.rb = crab.GetComponent<Rigidbody2D>();
            crab.endAnim = Make<Animator>("Dying", Vector2.zero, 12, crab.transform);
            crab.moveAnim = Make<Animator>("Walking", Vector2.zero, 12, crab.transform);
            crab.downRayProperties = new MovementRayProperties { distanceFromCenter = 0.2f, rayLength = 0.5f };
            crab.horizontalRayProperties = new MovementRayProperties { distanceFromCenter = 0.2f, rayLength = 0.3f };
            crab.defaultTerrainLayerMask = 1 << Ground;
            crab.horSpeed = 2;
            crab.maxRotationDegrees = 10;
        });
        // What the gun sets on the grenade it fires.
        crab.colCon.targetTransform = enemy.transform;
        crab.colCon.crabSpeedMod = 1;
        // The crab is thrown up and away from its target.
        crab.rb.velocity = new Vector2(-targetX, 3);

        Engine.Run(0.5f);
        // After 0.5 s the crab heads towards the target with x speed 3 and is falling.
        // ProjectileRotation is off and its trigger is on.
        Assert.Equal(3 * Mathf.Sign(targetX), crab.rb.velocity.x, 3);
        Assert.True(crab.rb.velocity.y < 0);
        Assert.False(crab.GetComponent<ProjectileRotation>().enabled);
        Assert.True(crab.trigger.enabled);

        // Either the enemy's collider or the wall enters the trigger; only the body starts the end
        // animation and the blast early.
        crab.SendMessage("OnTriggerEnter2D", touches == "Body" ? enemy.GetComponent<Collider2D>() : wall);
        Engine.Run(0.45f);
        bool early = touches == "Body";
        Assert.Equal(early, crab.endAnim.enabled);
        Assert.Equal(early ? 60f : 100f, enemy.health);

        Engine.Run(1.2f);
        // By 2.15 s every case has exploded exactly once: the enemy is at 60, the walking
        // animation is off and the crab object is inactive.
        Assert.True(crab.endAnim.enabled && !crab.moveAnim.enabled);
        Assert.Equal(60f, enemy.health);
        Assert.False(crab.gameObject.activeSelf);
        NoExceptions();
    }

    // ---- tutorials ----

    // The tutorial's player: a ragdoll root that holds guns by its arm joints; it only stands there.
    static GunPosition Hero(Vector2 at)
    {
        // The chest body is the root, tagged "Player" on the Body layer; its BoxCollider2D is the
        // collider the tests send to trigger messages.
        var chest = Make<Rigidbody2D>("Hero", at, Body);
        chest.tag = "Player";
        chest.gameObject.AddComponent<BoxCollider2D>();
        var target = chest.gameObject.AddComponent<Target>();
        target.type = CharacterType.Player;
        var player = chest.gameObject.AddComponent<Player>();
        player.current = target;
        // The Player and its HUD are disabled, so they run no updates; the HUD is marked tutorial.
        player.enabled = false;
        player.hm = Make<HealthDamageManager>("HUD", Vector2.zero);
        player.hm.enabled = false;
        player.hm.tutorial = true;
        var gp = chest.gameObject.AddComponent<GunPosition>();
        gp.type = CharacterType.Player;
        gp.inputManager = chest.gameObject.AddComponent<InputManager>();
        gp.inputManager.disableControls = true;
        gp.chest = chest;
        // Each arm is a child body with a hinge and a distance joint. GunPosition holds the
        // distance joints, and the left arm's body is the shooting arm.
        DistanceJoint2D Arm(string name) { var arm = Make<Rigidbody2D>(name, at, Body, chest.transform); arm.gameObject.AddComponent<HingeJoint2D>(); return arm.gameObject.AddComponent<DistanceJoint2D>(); }
        gp.leftArm = Arm("ArmL");
        gp.rightArm = Arm("ArmR");
        gp.shootingArm = gp.leftArm.GetComponent<Rigidbody2D>();
        return gp;
    }

    static GunController Gun(Vector2 at)
    {
        // A loose pistol with a trigger box that the hero's collider enters to take it. It also
        // has a disabled spring joint, a sparkle effect and a muzzle half a unit to the right.
        var body = Make<Rigidbody2D>("Pistol", at);
        body.gameObject.AddComponent<SpriteRenderer>();
        body.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        body.gameObject.AddComponent<SpringJoint2D>().enabled = false;
        var gun = body.gameObject.AddComponent<GunController>();
        gun.asset = ScriptableObject.CreateInstance<GunObject>();
        gun.notTakenEffect = Make<ParticleSystem>("Sparkle", at, 0, body.transform);
        gun.shootPoint = Make<Transform>("Muzzle", at + Vector2.right / 2, 0, body.transform);
        return gun;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void JoystickTriggerShowsTheAimStickOnceThePlayerJumpsInWithAGun(bool armed)
    {
        TutorialJoystick tutor = null;
        TutorJoystEnable ledge = null;
        GunPosition hero = null;
        GunController gun = null;
        Engine.Build(() =>
        {
            tutor = Make<TutorialJoystick>("Tutor", Vector2.zero);
            // Two objects to show and one to hide once the condition is met.
            tutor.showAfterJump = new[] { new GameObject("AimStick"), new GameObject("AimHint") };
            tutor.hideAfterJump = new[] { new GameObject("JumpHint") };
            ledge = Make<TutorJoystEnable>("Ledge", new Vector2(0, 3));
            ledge.tutorCon = tutor;
            hero = Hero(new Vector2(0, 0.5f));
            gun = Gun(new Vector2(0.5f, 0.5f));
        });
        Engine.Step();
        Assert.All(tutor.showAfterJump, go => Assert.False(go.activeSelf));
        // Only the armed case takes the gun, by sending the hero's collider to the gun's trigger;
        // the next step lets the pickup settle.
        if (armed)
            gun.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Engine.Step();

        ledge.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        // The ledge trigger shows and hides only when the hero holds a gun; unarmed, nothing
        // changes and the hint stays active.
        Assert.All(tutor.showAfterJump, go => Assert.Equal(armed, go.activeSelf));
        Assert.Equal(!armed, tutor.hideAfterJump[0].activeSelf);

        // Only once: the hints it hid stay hidden when the player comes back.
        tutor.hideAfterJump[0].SetActive(true);
        ledge.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Assert.True(tutor.hideAfterJump[0].activeSelf);
        NoExceptions();
    }

    [Theory]
    [InlineData(Tutor)]
    [InlineData(Body)]
    public void GunTriggerOnTheTutorLayerSwapsArrowsTurnsTheCameraAndSlidesTheWall(int layer)
    {
        GunPickUpTutor2 trigger = null;
        TutorialWallAnim wall = null;
        Collider2D comer = null;
        Engine.Build(() =>
        {
            trigger = Make<GunPickUpTutor2>("GunZone", new Vector2(5, 0));
            // The camera starts disabled and the next arrow hidden, so each change the trigger
            // makes shows in the assertions.
            trigger.cam = Make<CinemachineVirtualCamera>("WallCam", Vector2.zero);
            trigger.cam.enabled = false;
            trigger.thisArrow = new GameObject("ArrowToGun");
            trigger.nextArrow = new GameObject("ArrowToWall");
            trigger.nextArrow.SetActive(false);
            trigger.wallAnim = wall = Make<TutorialWallAnim>("Wall", new Vector2(9, 2));
            comer = Box("Comer", new Vector2(5, 0), layer, Vector2.one);
        });
        Engine.Step();
        trigger.SendMessage("OnTriggerEnter2D", comer);
        // Only a collider on the Tutor layer fires the trigger; a Body collider changes nothing.
        bool fires = layer == Tutor;
        Assert.Equal(fires, trigger.cam.enabled);
        Assert.Equal(!fires, trigger.thisArrow.activeSelf);
        Assert.Equal(fires, trigger.nextArrow.activeSelf);

        Engine.Run(1f);
        // Once fired, the wall starts at y = 2 and slides down: it is at −1 after 1 s and stops at
        // −3 by 2.5 s. Unfired, it stays at 2, and move ends false in both cases.
        Assert.Equal(fires ? -1f : 2f, wall.transform.position.y, 3);
        Engine.Run(1.5f);
        // Vector3 == compares within a small tolerance, unlike an exact Assert.Equal.
        Assert.True(new Vector3(9, fires ? -3 : 2) == wall.transform.position);
        Assert.False(wall.move);
        NoExceptions();
    }

    [Theory]
    [InlineData("Tutorial 1", new[] { 3 })]
    [InlineData("Tutorial 2", new[] { 6, 7 })]
    public void TakingTheTutorialGunLogsItsTutorialStep(string scene, int[] steps)
    {
        // The scene name picks the tutorial: step 3 is expected for "Tutorial 1", and steps 6 then
        // 7 for "Tutorial 2".
        Engine.AddScene(scene);
        GunPosition hero = null;
        GunController gun = null;
        Engine.Build(() =>
        {
            var analytics = new GameObject("Analytics");
            analytics.AddComponent<AnalyticsModuleManager>();
            new GameObject("DevToDev").transform.SetParent(analytics.transform);
            analytics.transform.GetChild(0).gameObject.AddComponent<DevToDevController>();
            analytics.AddComponent<FacebookController>();
            analytics.AddComponent<AppsFlyerController>();
            hero = Hero(new Vector2(0, 0.5f));
            gun = Gun(new Vector2(0.5f, 0.5f));
            // TutorTakeGun on the gun is the component that reports the tutorial step when the gun
            // is taken.
            gun.gameObject.AddComponent<TutorTakeGun>();
        });
        Engine.Step();
        gun.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
        Engine.Step();

        Assert.True(hero.hasGun);
        // The steps of every "Tutorial" analytics event must match in order, and the last step
        // must also appear in the AppsFlyer and Facebook log lines.
        Assert.Equal(steps, Analytics.Events.Where(e => e.Name == "Tutorial").Select(e => (int)e.Params["step"]));
        Assert.Contains("AppsFlyer: af_tutorial_completion {af_success=true, af_tutorial_id=" + steps.Last() + "}", Engine.Log);
        Assert.Contains("Facebook INDEX is " + steps.Last(), Engine.Log);
        NoExceptions();
    }
}
