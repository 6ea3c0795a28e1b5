/*
 * Builds small scenes around single UI and effect components and checks them frame by frame
 * through the Engine harness. Set and Add assemble objects and Fighter builds a ragdoll player or
 * bot. Each test resets the Engine, builds inside Engine.Build, then advances with Step or Run
 * before asserting on positions, colours, events and the log. The last test checks the zlib
 * Adler-32 checksum directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AnalyticsModule;
using ArtificialIntelligence;
using CustomMenu;
using DevToDev;
using Person;
using Photon.Pun;
using Ragdoll.HealthSystem;
using Ragdoll.Targets;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.CharacterStore;
using Xunit;

// The small UI and effect components that ServiceJobTests does not reach: the teleport pad and its tutorial
// analytics, the glow texture, the store auto-scroll, the stars and texture animators and the animator reset.
public class UiHelperJobTests
{
    /// <summary>
    /// Reaches public and private instance fields. A wrong name makes GetField return null, and the
    /// SetValue call then throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Each call makes a new GameObject that holds only the requested component.
    /// </summary>
    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    // A fighter whose chest is its root, as the ragdoll prefabs are; its own balance and brain are other jobs'
    // (the script is disabled), so only the pad moves it.
    static Health Fighter(bool bot, float x)
    {
        var root = new GameObject(bot ? "Bot" : "Hero");
        root.transform.position = new Vector2(x, 1f);
        var chest = root.AddComponent<Rigidbody2D>();
        root.AddComponent<PhotonView>();
        var target = root.AddComponent<Target>();
        var part = new GameObject("ArmL");
        part.transform.SetParent(root.transform);
        part.AddComponent<Rigidbody2D>();
        part.AddComponent<BoxCollider2D>();
        var holder = new GameObject("GunHolder");
        holder.SetActive(false);
        var gun = holder.AddComponent<GunPosition>();
        Health fighter;
        if (bot)
        {
            target.type = CharacterType.Bot;
            var b = root.AddComponent<Bot>();
            b.iBalance = new Bot.IBalanceProperties { chestRb = chest };
            b.iAnimation = new Bot.IAnimationProperties { spritesToFlip = new SpriteRenderer[0], transformToFlip = new Transform[0], elbowJoints = new HingeJoint2D[0], kneeJoints = new HingeJoint2D[0] };
            b.legs = new Person.Helpers.LegsAnimation();
            b.deathEffect = new GameObject("Death");
            b.OnValidate();
            b.gunPos = gun;
            fighter = b;
        }
        else
        {
            target.type = CharacterType.Player;
            var p = root.AddComponent<Player>();
            p.current = target;
            p.iBalance = new Player.IBalanceProperties { chestRb = chest };
            p.gunPos = gun;
            // bodyRB holds the chest and the ArmL bodies, which the pad test checks for kinematic
            // state.
            p.bodyRB = root.GetComponentsInChildren<Rigidbody2D>();
            fighter = p;
        }
        fighter.enabled = false;
        return fighter;
    }

    /// <summary>
    /// The first case is the player in a tutorial scene with the pad at x = 3. The second is a bot
    /// in a level scene with the pad at x = −3. Only the first expects a tutorial event.
    /// </summary>
    [Theory]
    [InlineData(false, "Tutorial_3.2", 1f, 1)]
    [InlineData(true, "Level_7", -1f, 0)]
    public void TeleportPadPullsAFighterInAndLaunchesItFromTheDestination(bool bot, string scene, float side, int tutorialSteps)
    {
        Engine.Reset();
        Engine.AddScene(scene);
        DoodleJump pad = null;
        Health fighter = null;
        Collider2D wall = null;
        Engine.Build(() =>
        {
            // Holds the analytics controllers that the pad's TeleportAnalityc component reports
            // through.
            var analytics = new GameObject("Analytics");
            analytics.AddComponent<AnalyticsModuleManager>();
            analytics.AddComponent<DevToDevController>();
            analytics.AddComponent<FacebookController>();
            analytics.AddComponent<AppsFlyerController>();
            pad = Add<BoxCollider2D>("Pad").gameObject.AddComponent<DoodleJump>();
            pad.transform.position = new Vector2(3f * side, 0f);
            pad.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            pad.gameObject.AddComponent<TeleportAnalityc>();
            pad.destinationPoint = new GameObject("Exit").transform;
            pad.destinationPoint.position = new Vector2(20f, 5f);
            pad.vectorDirection = new Vector2(side, 1f);
            pad.forceAmount = 600f;
            fighter = Fighter(bot, 0f);
            wall = Add<BoxCollider2D>("Wall");
        });
        Engine.Step();
        var arm = fighter.transform.Find("ArmL").GetComponent<Collider2D>();

        // A wall that belongs to no fighter comes first. The arm then enters twice, and the count
        // at the end still expects at most one tutorial event.
        pad.SendMessage("OnTriggerEnter2D", wall);
        pad.SendMessage("OnTriggerEnter2D", arm);
        pad.SendMessage("OnTriggerEnter2D", arm);
        // While it is being pulled in, every body of the fighter is kinematic.
        Assert.True(fighter.bodyRB.All(rb => rb.isKinematic));
        Engine.Run(0.05f);
        // After 0.05 s the fighter has moved from x = 0 toward the pad, to 2 when side is 1 and to
        // −2 when side is −1.
        Assert.Equal(2f * side, fighter.transform.position.x, 3);
        Engine.Run(0.1f);
        // After 0.15 s in all, the fighter stands at the exit's x of 20 with its height still 1.
        Assert.Equal(new Vector3(20f, 1f, 0f), fighter.transform.position);
        var chest = fighter.GetComponent<Rigidbody2D>();
        // The launch follows vectorDirection: its horizontal sign matches side and it heads
        // upward, with the bodies no longer kinematic.
        Assert.Equal(side, Mathf.Sign(chest.velocity.x));
        Assert.True(chest.velocity.y > 0f);
        Assert.DoesNotContain(fighter.bodyRB, rb => rb.isKinematic);
        Engine.Run(0.2f);
        // A further 0.2 s clears the teleporting flag on either fighter type.
        Assert.False(bot ? ((Bot)fighter).isTeleporting : ((Player)fighter).isTeleporting);
        Assert.Equal(tutorialSteps, Analytics.Events.Count(e => e.Name == "Tutorial" && (int)e.Params["step"] == 21));
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GlowTextureShowsTheSpriteAndPutsTheOldTextureBackWhenDestroyed(bool setTexture)
    {
        Engine.Reset();
        // The old texture is put into the material first, so the test can see it replaced and then
        // put back.
        var glowMaterial = new Material(Shader.Find("Shader Graphs/Glow"));
        var old = new Texture2D(8, 8);
        glowMaterial.SetTexture("Texture2D_6C807599", old);
        var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), Vector2.zero);
        SetGlowShaderTexture glow = null;
        Engine.Build(() =>
        {
            var image = Add<Image>("Glow");
            image.material = glowMaterial;
            glow = image.gameObject.AddComponent<SetGlowShaderTexture>();
        });
        // The caller sets the picture right after making the object, before its Start.
        if (setTexture) glow.SetTexture(sprite);
        Engine.Step();
        // Without SetTexture the image keeps no sprite and the material keeps the old texture.
        Assert.Equal(setTexture ? sprite : null, glow.GetComponent<Image>().sprite);
        Assert.Same(setTexture ? sprite.texture : old, glowMaterial.GetTexture("Texture2D_6C807599"));

        // Unity's Destroy takes effect at the end of the frame, so a Step comes before the
        // restored texture is checked.
        Object.Destroy(glow.gameObject);
        Engine.Step();
        Assert.Same(old, glowMaterial.GetTexture("Texture2D_6C807599"));
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData(HeroType.Rick, true, 2)]
    [InlineData(HeroType.Joker, false, 1)]
    public void StoreAutoScrollGoesToTheHeroAndShowsTheShopHint(HeroType hero, bool passScroll, int index)
    {
        Engine.Reset();
        ScrollPositionController scroll = null;
        StoreCharacters store = null;
        CustomMenuManager menu = null;
        GameObject hint = null;
        Engine.Build(() =>
        {
            // Three cells in a horizontal scroll. Index 1 is Joker and index 2 is Rick, as listed
            // below.
            var content = (RectTransform)new GameObject("Content").AddComponent<RectTransform>();
            for (int i = 0; i < 3; i++) new GameObject("Cell" + i).transform.SetParent(content);
            var rect = Add<ScrollRect>("Scroll");
            rect.content = content;
            rect.vertical = false;
            scroll = rect.gameObject.AddComponent<ScrollPositionController>();
            scroll.scroll = rect;
            // The store screen and the menu tutorial are only read here, as they are once set up.
            var idle = new GameObject("Menus");
            idle.SetActive(false);
            store = idle.AddComponent<StoreCharacters>();
            store.maker = idle.AddComponent<CellMaker>();
            foreach (var type in new[] { HeroType.Man, HeroType.Joker, HeroType.Rick })
            {
                var data = ScriptableObject.CreateInstance<CharacterObject>();
                data.characterType = type;
                store.maker.all.Add(new Character { data = data });
            }
            menu = idle.AddComponent<CustomMenuManager>();
            hint = new GameObject("ShopHint");
            hint.SetActive(false);
            Set(menu, "shopHint", hint);
        });
        // The handler is added to a static event and removed in finally, so a failing call leaves
        // no listener for later tests.
        var told = new List<int>();
        System.Action<int> listen = told.Add;
        ScrollPositionController.OnIndexChange += listen;
        try
        {
            // When passScroll is false the controller is passed as null, yet the same index and
            // content position are expected.
            new CustomAutoScroller().CustomScrollPosition(hero, passScroll ? scroll : null, store, menu);
        }
        finally { ScrollPositionController.OnIndexChange -= listen; }

        Assert.Equal(new[] { index }, told);
        // Each index moves the content 100 units left, so Rick at index 2 gives −200.
        Assert.Equal(-100f * index, scroll.scroll.content.anchoredPosition.x);
        Assert.True(hint.activeSelf);
    }

    [Theory]
    [InlineData(0.5f, 2f, 0.2f)]
    [InlineData(0.2f, 1f, 0.4f)]
    public void StarsFadeInAlongTheCurveAfterTheirDelayAndTurnWhiteWhenHidden(float delay, float speed, float alphaAt06)
    {
        Engine.Reset();
        // The second material is red, so its colour staying unchanged shows that it is still
        // waiting out its delay.
        var mats = new[] { new Material(Shader.Find("Sprites/Default")), new Material(Shader.Find("Sprites/Default")) };
        mats[1].color = Color.red;
        StarsMaterialAnimator stars = null;
        Engine.Build(() =>
        {
            stars = Add<StarsMaterialAnimator>("Stars");
            stars.mat = mats;
            stars.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            stars.timeMod = new[] { 1f, speed };
            stars.delay = new[] { 0f, delay };
        });
        Engine.Run(0.15f);
        // With no delay and a time factor of 1, the linear curve gives an alpha of 0.15 at 0.15 s,
        // on a white colour.
        Assert.Equal(new Color(1, 1, 1, 0.15f), mats[0].color);
        Assert.Equal(Color.red, mats[1].color);
        Engine.Run(0.45f);
        // At 0.6 s, (0.6 − 0.5) · 2 = 0.2 and (0.6 − 0.2) · 1 = 0.4. The red channel becomes 1, so
        // the colour is now white with that alpha.
        Assert.Equal(alphaAt06, mats[1].color.a, 1);
        Assert.Equal(1f, mats[1].color.r);

        // Disabling the object turns every material fully white again at once.
        stars.gameObject.SetActive(false);
        Assert.All(mats, m => Assert.Equal(Color.white, m.color));
    }

    [Theory]
    [InlineData(0.5f)]
    [InlineData(-2f)]
    public void TextureScrollsAtItsSpeedAndResetsWhenHidden(float speed)
    {
        Engine.Reset();
        SpriteRenderer sky = null;
        Engine.Build(() =>
        {
            sky = Add<SpriteRenderer>("Sky");
            sky.gameObject.AddComponent<TextureOffset>().speed = speed;
        });
        // After 1 s the x offset equals speed to one decimal place, so a negative speed scrolls
        // the other way, and y never moves.
        Engine.Run(1f);
        Assert.Equal(speed, sky.material.GetTextureOffset("_MainTex").x, 1);
        Assert.Equal(0f, sky.material.GetTextureOffset("_MainTex").y);

        // Hiding the object puts the offset back to zero.
        sky.gameObject.SetActive(false);
        Assert.Equal(Vector2.zero, sky.material.GetTextureOffset("_MainTex"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void AnimatorResetFiresStartOnEachAnimator(int count)
    {
        Engine.Reset();
        var reset = Add<BoxAnimReset>("Box");
        reset.animators = Enumerable.Range(0, count).Select(i => Add<Animator>("Anim" + i)).ToArray();

        // Every animator in the array is expected to have its start bool set.
        reset.ResetAnims();

        Assert.All(reset.animators, a => Assert.True(a.GetBool("start")));
    }

    // The zlib checksum, whole and carried over two calls (6000 bytes cross its 5552-byte block).
    [Theory]
    [InlineData(9, 0, 0x11E60398u)]
    [InlineData(6000, 255, 0xA49759EAu)]
    public void AdlerChecksumMatchesZlibWholeAndInParts(int length, int fill, uint expected)
    {
        // The fill of 0 selects the ASCII bytes of "Wikipedia", whose length is 9. Any other fill
        // repeats that byte length times.
        var data = fill == 0 ? System.Text.Encoding.ASCII.GetBytes("Wikipedia") : Enumerable.Repeat((byte)fill, length).ToArray();

        Assert.Equal(expected, Ionic.Zlib.Adler.Adler32(1, data, 0, length));
        // The first 4 bytes are summed, and that result seeds the sum of the rest, which must
        // equal the whole checksum.
        Assert.Equal(expected, Ionic.Zlib.Adler.Adler32(Ionic.Zlib.Adler.Adler32(1, data, 0, 4), data, 4, length - 4));
        // A null buffer is expected to give 1, whatever the seed and length.
        Assert.Equal(1u, Ionic.Zlib.Adler.Adler32(7, null, 0, 3));
    }
}
