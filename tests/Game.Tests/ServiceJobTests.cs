/*
 * Runs the game's service and UI components on the engine and checks what each one sends out or
 * changes. It covers analytics forwarding, the consent and permission prompts, reminder
 * notifications, screenshots and sharing, native ad buttons downloaded over FTP from a local
 * server, a connection probe against a local HTTP listener, switchable debug logging, and
 * screen-aspect and animation helpers. BuildGlobal and BuildAnalytics set up the shared global
 * controller (share and reminder texts, body layer 8) and the analytics object. Each test calls
 * Engine.Reset first so that singletons, logs and recorded events from earlier tests do not carry
 * over. Tests that wait on a real socket use StepUntil, which steps frames for at most 10 seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AnalyticsModule;
using ChartboostSDK;
using DevToDev;
using Facebook.Unity;
using MenuAnimations;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

public class ServiceJobTests
{
    // The FTP server that tests/ftp/start.sh runs on this machine, and the folder it serves.
    static readonly string FtpServer = Environment.GetEnvironmentVariable("GAME_FTP") ?? "ftp://127.0.0.1:2121/";
    /// <summary>
    /// The tests write files straight into this folder, and the server hands them out from there.
    /// </summary>
    static readonly string FtpRoot = Environment.GetEnvironmentVariable("GAME_FTP_ROOT") ?? "/tmp/game-ftp";

    // Sets an inspector field, private ones too, as the scene file would.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// Each call makes a new texture, so the sprites are distinct objects, which the Assert.Same
    /// checks depend on.
    /// </summary>
    static Sprite MakeSprite(int width = 100) => Sprite.Create(new Texture2D(width, 10), new Rect(0, 0, width, 10), Vector2.zero);

    static SLayout MakeLayout(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<Image>();
        return go.AddComponent<SLayout>();
    }

    /// <summary>
    /// Binding to port 0 lets the OS pick a free port. Once the probe stops, nothing listens on
    /// that port, so it serves both as a port that refuses connections and as a free port for a
    /// listener.
    /// </summary>
    static int ClosedPort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // Steps frames until done() holds, for jobs that wait on a real server (at most 10 s).
    static void StepUntil(Func<bool> done)
    {
        // The deadline is wall-clock time. On timeout the loop just returns and leaves the failure
        // to the assert that follows.
        var end = DateTime.UtcNow.AddSeconds(10);
        // The short sleep gives background network work real time to finish between frames.
        while (!done() && DateTime.UtcNow < end) { Engine.Step(); Thread.Sleep(5); }
    }

    // The global object with its settings (share and reminder texts, the body layer 8) and its services.
    static GlobalController BuildGlobal()
    {
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance("PlayerGlobalSettings") as PlayerGlobalSettings;
        GlobalController global = null;
        Engine.Build(() =>
        {
            global = Add<GlobalController>("GlobalController");
            global.gameSettings = ScriptableObject.CreateInstance<LevelSettings>();
            global.gameSettings.facebookLinkText = "#ragdoll";
            global.gameSettings.instagramText = "Ragdoll fights!";
            // 1 << 8 = 256 marks layer 8 as the body layer; the tests put their bodies on layer 8
            // and other colliders on the default layer.
            global.gameSettings.layerMask = new LayerSetup { bodyLayerMask = 1 << 8 };
            global.gameSettings.notifications = new Notifications
            {
                shareWinText = new[] { "I won!" }, shareLoseText = new[] { "I lost." },
                rouletteReady = "Spin the roulette", chestReady = "Open your chest", dailyQuestReady = "New quests"
            };
            global.screenshot = Add<Screenshot>("Screenshot");
            global.notifications = Add<NotificationWrapper>("Notifications");
        });
        Engine.Step();
        return global;
    }

    static DevToDevController BuildAnalytics()
    {
        DevToDevController devToDev = null;
        Engine.Build(() =>
        {
            // All four analytics components share one GameObject.
            var go = new GameObject("Analytics");
            go.AddComponent<AnalyticsModuleManager>();
            devToDev = go.AddComponent<DevToDevController>();
            go.AddComponent<FacebookController>();
            go.AddComponent<AppsFlyerController>();
        });
        Engine.Step();
        return devToDev;
    }

    // ---- analytics ----

    [Theory]
    [InlineData("com.game.ragdoll.x.coins_1", "coins_1 IAP")]
    [InlineData("coins", "coins IAP")]
    public void AnalyticsEventsReachDevToDevFacebookAndAppsFlyer(string productId, string reported)
    {
        Engine.Reset();
        var devToDev = BuildAnalytics();

        devToDev.LogTutorialStep(4);
        // The two amounts add up to 80 in the user data, but each one is logged as its own
        // spent-credits event.
        devToDev.IncrementCoins(50);
        devToDev.IncrementCoins(30);
        // The reported name is the part after the last dot plus " IAP":
        // "com.game.ragdoll.x.coins_1" becomes "coins_1 IAP", and "coins", which has no dot, stays
        // as it is.
        devToDev.LogIAP("t1", productId, 1.99m, "USD");
        devToDev.IncrementPvpWins();

        Assert.True(Analytics.SessionStarted);
        Assert.Equal(80, Analytics.ActiveUser.Data["Coins"]);
        Assert.Equal(1, Analytics.ActiveUser.Data["Wins PvP (Battles)"]);
        Assert.Equal(reported, Analytics.Events.Single(e => e.Name == "RealPayment").Params["name"]);
        // ActivateApp is logged first, before any of the calls above.
        Assert.Equal(new[]
        {
            "ActivateApp",
            "fb_mobile_tutorial_completion {fb_content_id=4, fb_success=1}",
            "fb_mobile_spent_credits 50 {fb_content_type=Coins}",
            "fb_mobile_spent_credits 30 {fb_content_type=Coins}",
            "Purchase 1.99 USD {type=IAP, purchaseID=" + productId + "}",
            "PvP {Result=Win}",
        }, FB.Events);
        // This purchase event carries the full product id, not the shortened name.
        Assert.Contains(Engine.Log, l => l.StartsWith("AppsFlyer: af_purchase") && l.Contains("af_content_id=" + productId));
    }

    [Fact]
    public void WithoutAnAnalyticsManagerDevToDevStillGetsEachEvent()
    {
        Engine.Reset();
        // With no manager instance, DevToDev still gets the events, while the Facebook log stays
        // empty.
        AnalyticsModuleManager.instance = null;
        var devToDev = Add<DevToDevController>("DevToDev");

        devToDev.LogGetAchievement(3, 2);
        devToDev.LogBuyOffer("t2", "com.game.ragdoll.x.starter", 4.99m, "EUR");
        devToDev.LogBuyMinibank("t3", "bank", 0.99m, "EUR");

        // Offers and mini-bank buys follow the same naming: "com.game.ragdoll.x.starter" becomes
        // "starter Offer", and "bank" becomes "bank Minibank".
        Assert.Equal(new[] { "menu_achievement_taken {achievementID=3, achievement_level=2}", "starter Offer", "bank Minibank" },
            Analytics.Events.Select(e => e.Name == "RealPayment" ? (string)e.Params["name"] : e.ToString()));
        Assert.Empty(FB.Events);
    }

    // ---- consent ----

    [Theory]
    [InlineData(SystemLanguage.German, "Nutzungsbedingungen", "ANNEHMEN")]
    [InlineData(SystemLanguage.Japanese, "Terms of Use", "ACCEPT")]
    public void ConsentPanelSpeaksTheDeviceLanguageAndTheBootGoesOnToTheMenu(SystemLanguage language, string title, string accept)
    {
        Engine.Reset();
        // Both scenes are registered so that the boot can load the menu scene.
        Engine.AddScene("Boot");
        Engine.AddScene("Menu");
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance("PlayerGlobalSettings") as PlayerGlobalSettings;
        GDPR gdpr = null;
        GameObject menuButtons = null;
        Engine.Build(() =>
        {
            var selector = Add<SceneSelector>("SceneSelector");
            var enabler = Add<SelectorEnabler>("SelectorEnabler");
            enabler.selector = selector;
            menuButtons = new GameObject("MenuButtons");
            // The menu buttons start inactive; only the enabler can turn them on.
            menuButtons.SetActive(false);
            Set(enabler, "objects", new[] { menuButtons });
            gdpr = Add<GDPR>("GDPR");
            selector.gdpr = gdpr;
            gdpr.selector = selector;
            gdpr.enabler = enabler;
            gdpr.panel = MakeLayout("Panel");
            gdpr.title = Add<Text>("Title");
            gdpr.mainText = Add<Text>("Text");
            gdpr.acceptButton = Add<Text>("Accept");
            gdpr.readButton = Add<Text>("Read");
        });
        // The language is set only around the first frame, when the texts are chosen, then set
        // back to English so later tests do not see it.
        Application.systemLanguage = language;
        Engine.Step();
        Application.systemLanguage = SystemLanguage.English;

        // The panel starts at scale 0, that is, not shown.
        Assert.Equal(0f, gdpr.panel.scale);
        // German gets its own strings, while Japanese falls back to the English ones.
        Assert.Equal((title, accept), (gdpr.title.text, gdpr.acceptButton.text));
        gdpr.ShowPanel();
        gdpr.Read();
        gdpr.Accept();
        Engine.Run(0.3f);
        // Accepting hides the panel again within 0.3 s.
        Assert.Equal(0f, gdpr.panel.scale);
        // A fresh settings instance reads Gdpr as true, so the flag was saved and not just held in
        // memory.
        Assert.True(ScriptableObject.CreateInstance<PlayerGlobalSettings>().Gdpr);
        // Read opened the privacy page through Application.OpenURL.
        Assert.Contains("Application.OpenURL: https://www.talrinix.example/privacy/", Engine.Log);

        // An interstitial appearing in the ad cache shows that the boot went on past consent.
        StepUntil(() => Chartboost.CachedInterstitials.Count > 0);
        Assert.True(menuButtons.activeSelf);
        Engine.Run(0.1f);
        // A further 0.1 s is enough for the boot to load the Menu scene.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        gdpr.Decline();
        // Declining asks the application to quit.
        Assert.True(Engine.QuitRequested);
    }

    [Theory]
    [InlineData(ScreenOrientation.Portrait, 0, "BgPortrait")]
    [InlineData(ScreenOrientation.LandscapeLeft, 0, "BgLandscape")]
    [InlineData(ScreenOrientation.PortraitUpsideDown, 0, "BgLandscape")]
    [InlineData(ScreenOrientation.Portrait, 1, null)]
    public void PermissionPromptShowsUntilAgreedAndItsLinksOpen(ScreenOrientation orientation, int agreed, string background)
    {
        Engine.Reset();
        // A saved value of 1 means the user has already agreed.
        PlayerPrefs.SetInt("UsersPermission", agreed);
        UsersPermission prompt = null;
        Engine.Build(() =>
        {
            prompt = Add<UsersPermission>("UsersPermission");
            foreach (var name in new[] { "bgMask", "BgPortrait", "BgLandscape" })
            {
                var child = new GameObject(name);
                child.transform.SetParent(prompt.transform);
                child.SetActive(false);
            }
        });
        // The orientation is set only for the start-up frame, when the background is chosen.
        Screen.orientation = orientation;
        Engine.Step();
        Screen.orientation = ScreenOrientation.Landscape;

        // GetComponentsInChildren skips inactive objects, so only the children that were switched
        // on are listed; the prompt itself is filtered out.
        var shown = prompt.GetComponentsInChildren<Transform>().Where(t => t != prompt.transform).Select(t => t.name);
        // Portrait shows BgPortrait, while LandscapeLeft and PortraitUpsideDown both show
        // BgLandscape. An earlier agreement shows nothing.
        Assert.Equal(background == null ? new string[0] : new[] { "bgMask", background }, shown);
        prompt.OnClickPrivacyPolicy();
        prompt.OnClickUserAgreement();
        prompt.OnClickDisAgree();
        // Both link buttons open the same privacy page, so that page is logged twice.
        Assert.Equal(2, Engine.Log.Count(l => l.StartsWith("Application.OpenURL: http://privacy.example/privacy/")));
        // Disagreeing leaves the prompt showing.
        Assert.True(prompt.gameObject.activeSelf);
        prompt.OnClickAgree();
        Assert.False(prompt.gameObject.activeSelf);
        // Agreeing hides the prompt and saves 1.
        Assert.Equal(1, PlayerPrefs.GetInt("UsersPermission"));
    }

    // ---- notifications ----

    [Theory]
    [InlineData(30)]
    [InlineData(240)]
    public void QueuedRemindersAreScheduledWhenTheGameLosesFocusAndCancelledWhenItReturns(int minutes)
    {
        Engine.Reset();
        var global = BuildGlobal();
        var texts = global.gameSettings.notifications;

        texts.RouletteReady(10);
        // The second roulette reminder replaces the first: the scheduled roulette entry fires
        // after `minutes`, not after 10.
        texts.RouletteReady(minutes);
        texts.ChestNotification(minutes * 2);
        // A reminder five minutes in the past is never scheduled; only the roulette and chest
        // reminders appear below.
        texts.QuestNotification(-5);
        // Sending OnApplicationFocus(false) acts like the game losing focus, which is when queued
        // reminders are scheduled.
        global.notifications.SendMessage("OnApplicationFocus", false);

        Assert.Equal("channel_id", AndroidNotificationCenter.Channels.Single().Id);
        Assert.Equal(new[] { ("Spin the roulette", "channel_id"), ("Open your chest", "channel_id") },
            AndroidNotificationCenter.Scheduled.Select(s => (s.notification.Text, s.channel)));
        // For 30 minutes, the roulette reminder must fire between 29 and 30 minutes from now.
        Assert.InRange((AndroidNotificationCenter.Scheduled[0].notification.FireTime - DateTime.Now).TotalMinutes, minutes - 1, minutes);
        var saved = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        // The queued reminders are also saved to the player settings, in the same order.
        Assert.Equal(new[] { "Spin the roulette", "Open your chest" }, saved.notifications.Select(n => n.message));

        // Getting focus back cancels everything that was scheduled.
        global.notifications.SendMessage("OnApplicationFocus", true);
        Assert.Empty(AndroidNotificationCenter.Scheduled);
    }

    // ---- screenshots and sharing ----

    [Theory]
    [InlineData(1280, 720)]
    [InlineData(2048, 1536)]
    public void ScreenshotsAreTakenOnceEachAtTheMomentsTold(int width, int height)
    {
        Engine.Reset();
        // The screen size set here becomes the size of the captured textures.
        Engine.SetScreen(width, height);
        var shot = Add<Screenshot>("Screenshot");

        shot.TakeScreenshot();
        Engine.Run(0.1f);
        // The capture is not ready 0.1 s after the request but is ready by 0.2 s.
        Assert.True(shot.GetScreenshot() == null);
        Engine.Run(0.1f);
        var gameOver = shot.GetScreenshot();
        Assert.Equal((width, height), (gameOver.width, gameOver.height));
        // Until a gameplay shot exists, the game-over shot is also returned as the gameplay
        // screen.
        Assert.Same(gameOver, shot.GetGameplayScreen());

        shot.Take25Effects();
        shot.TakeScreenshot();
        Engine.Run(0.2f);
        var on25 = shot.GetGameplayScreen();
        Assert.NotSame(gameOver, on25);
        // The second TakeScreenshot leaves the first game-over shot in place: each kind is taken
        // once.
        Assert.Same(gameOver, shot.GetScreenshot());
        shot.Take30Effects();
        Engine.Run(0.2f);
        // The 30-effect shot replaces the 25-effect one as the gameplay screen.
        Assert.NotSame(on25, shot.GetGameplayScreen());

        shot.DestroyScreenshot();
        Engine.Step();
        // DestroyScreenshot clears the shots, so a new TakeScreenshot is taken again.
        Assert.True(shot.GetGameplayScreen() == null);
        shot.TakeScreenshot();
        Engine.Run(0.2f);
        Assert.True(shot.GetScreenshot() != null);
    }

    // Each effect that shows counts itself with the pool: with the shipped settings the gameplay shots fall on the
    // 25th and the 30th.
    [Fact]
    public void TheGameplayShotsFallOnThe25thAnd30thEffect()
    {
        Engine.Reset();
        var global = BuildGlobal();
        // The settings are loaded from the Data folder next to the test binaries, which is what
        // "shipped settings" means here.
        global.gameSettings = Boot.LoadSettings(Path.Combine(AppContext.BaseDirectory, "Data"));
        Engine.Build(() => Add<ObjectPooler>("Pool").itemsToPool = new List<ObjectPoolItem>());
        // Counts add up across calls: 24 effects give no shot, one more makes 25 and a shot, four
        // more make 29 with the same shot, and one more makes 30 and a new shot.
        Texture2D Shown(int effects)
        {
            Engine.Build(() => { for (int i = 0; i < effects; i++) Add<OnDisablePoolerMessage>("Effect"); });
            Engine.Run(0.2f);
            return global.screenshot.GetGameplayScreen();
        }

        Assert.True(Shown(24) == null);
        var on25 = Shown(1);
        Assert.True(on25 != null);
        Assert.Same(on25, Shown(4));
        Assert.NotSame(on25, Shown(1));
    }

    [Theory]
    [InlineData(false, "I won!")]
    [InlineData(true, "I lost.")]
    public void ResultsShareSendsTheTextLinkAndPictureThroughTheShareSheet(bool lose, string text)
    {
        Engine.Reset();
        var global = BuildGlobal();
        global.screenshot.TakeScreenshot();
        global.screenshot.Take25Effects();
        Engine.Run(0.2f);
        var results = new GameObject("Results");
        // The results object stays inactive; Share is called directly on its handler.
        results.SetActive(false);
        var handler = results.AddComponent<ResultsHandler>();
        Set(handler, "lose", lose);

        handler.Share();
        Engine.Step();
        Assert.Empty(NPBinding.Sharing.Shown);
        // The first Share only asks for storage write permission and shows nothing.
        Assert.Equal(new[] { Permission.ExternalStorageWrite }, Permission.Requested);

        // The second call goes on to share.
        handler.Share();
        Engine.Step();
        var sheet = NPBinding.Sharing.Shown.Single();
        // The shared text is the result line, a blank line, then the link text, a space and the
        // post link.
        Assert.Equal(text + "\n\n#ragdoll " + global.gameSettings.facebookPostLink, sheet.Text);
        // A loss shares the gameplay shot and a win the game-over shot. The same picture is also
        // saved to the media library.
        var picture = lose ? global.screenshot.GetGameplayScreen() : global.screenshot.GetScreenshot();
        Assert.Same(picture, sheet.Image);
        Assert.Same(picture, NPBinding.MediaLibrary.Saved.Single());
    }

    [Fact]
    public void SocialShareSharesThePromoPictureOnceCopiedAndTheStoreLink()
    {
        Engine.Reset();
        var bundled = Application.streamingAssetsPath;
        // Streaming assets are pointed at a writable folder so the test can place Promo.jpg there;
        // the finally block restores the old path.
        Application.streamingAssetsPath = Path.Combine(Application.persistentDataPath, "StreamingAssets");
        try
        {
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "Promo.jpg"), new byte[] { 1, 2, 3 });
            var global = BuildGlobal();
            SocialShare share = null;
            Engine.Build(() => share = Add<SocialShare>("Share"));
            Engine.Step();

            share.PostOnInstagram();
            // The source is changed after the first post. The copy still holds 1, 2, 3, so the
            // picture is copied only once.
            File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "Promo.jpg"), new byte[] { 9 });
            share.PostOnInstagram();
            share.PostToFacebook();

            var copy = Application.persistentDataPath + "/Promo/Promo.jpg";
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(copy));
            var sheets = NPBinding.Sharing.Shown;
            // Both Instagram posts share the text and the copied picture, while the Facebook post
            // shares only the store link.
            Assert.Equal(new[] { ("Ragdoll fights!", copy, (string)null), ("Ragdoll fights!", copy, null), (null, null, global.gameSettings.facebookPostLink) },
                sheets.Select(s => (s.Text, s.ImagePath, s.URL)));
        }
        finally { Application.streamingAssetsPath = bundled; }
    }

    // ---- native ad buttons over FTP ----

    static (LavaNativeAdHolder holder, GameObject[] buttons) BuildNativeAds(string server)
    {
        // The 3-second timeout is what the unanswered-server test waits past; the login is
        // anonymous.
        LavaNativeAdHolder holder = null;
        var buttons = new GameObject[2];
        Engine.Build(() =>
        {
            holder = Add<LavaNativeAdHolder>("NativeAds");
            holder.gameObject.AddComponent<Image>();
            holder.timeOut = 3f;
            holder.ftpHost = server;
            holder.ftpUser = "anonymous";
            holder.ftpPass = "anonymous";
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new GameObject("Ad" + i);
                buttons[i].AddComponent<Image>();
                buttons[i].AddComponent<Button>();
            }
            holder.buttons = buttons;
        });
        return (holder, buttons);
    }

    [Fact]
    public void NativeAdButtonsShowThePictureAndOpenTheLinkDownloadedOverFtp()
    {
        Engine.Reset();
        var identifier = Application.identifier;
        // A name of its own on the server, so that two runs on this machine keep apart.
        Application.identifier = "com.game.ragdoll.test-" + Guid.NewGuid().ToString("N");
        // The server keeps each app's files in a folder named after the application identifier.
        var folder = Path.Combine(FtpRoot, Application.identifier);
        try
        {
            // Button 0 has a picture and a link on the server, button 1 only a link.
            Directory.CreateDirectory(folder);
            var picture = new Texture2D(8, 4).EncodeToPNG();
            // Files are named ImageAndroid_<index>.png and LinkAndroid_<index>.txt, one pair per
            // button index.
            File.WriteAllBytes(Path.Combine(folder, "ImageAndroid_0.png"), picture);
            File.WriteAllText(Path.Combine(folder, "LinkAndroid_0.txt"), "http://127.0.0.1/promo/0");
            File.WriteAllText(Path.Combine(folder, "LinkAndroid_1.txt"), "http://127.0.0.1/promo/1");
            // A cached picture of another size is downloaded again.
            File.WriteAllBytes(Application.persistentDataPath + "/Image_0.png", new Texture2D(2, 2).EncodeToPNG());
            var (holder, buttons) = BuildNativeAds(FtpServer);

            // Button 1 has no picture and ends up hidden, so waiting for it to go inactive marks
            // the download as done; one more frame finishes button 0.
            StepUntil(() => !buttons[1].activeSelf);
            Engine.Step();

            Assert.True(buttons[0].activeSelf, "no picture from " + FtpServer + " (is tests/ftp/start.sh running?)");
            var button = buttons[0].GetComponent<Button>();
            Assert.True(button.interactable);
            // The sprite comes from the downloaded 8 x 4 picture, not from the 2 x 2 one already
            // in the cache.
            Assert.Equal((8, 4), (button.image.sprite.texture.width, button.image.sprite.texture.height));
            Assert.Equal(Color.white, button.image.color);
            // The cache file is overwritten with the downloaded bytes.
            Assert.Equal(picture, File.ReadAllBytes(Application.persistentDataPath + "/Image_0.png"));
            // The holder's image turns white when a picture is shown and clear when none is, as
            // the next test checks.
            Assert.Equal(Color.white, holder.GetComponent<Image>().color);
            button.onClick.Invoke();
            Assert.Contains("Application.OpenURL: http://127.0.0.1/promo/0", Engine.Log);

            UnityEngine.Object.Destroy(buttons[0]);
            Engine.Step();
            // Once its button is destroyed, no cached link file remains for index 0.
            Assert.False(File.Exists(Application.persistentDataPath + "/Link_0.txt"));
        }
        finally
        {
            Application.identifier = identifier;
            // The identifier is restored and the server folder deleted, even when an assert fails.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void NativeAdButtonsStayHiddenWhenTheFtpServerDoesNotAnswer()
    {
        Engine.Reset();
        // Nothing listens on this port, so every connection is refused.
        var (holder, buttons) = BuildNativeAds("ftp://127.0.0.1:" + ClosedPort() + "/");

        // The 3.5 s runs past the holder's 3-second timeout.
        Engine.Run(3.5f);

        Assert.False(buttons[0].activeSelf);
        Assert.False(buttons[1].activeSelf);
        Assert.Equal(Color.clear, holder.GetComponent<Image>().color);
    }

    // ---- connection test ----

    [Fact]
    public void ConnectionTestReportsWhetherTheAddressAnswered()
    {
        Engine.Reset();
        // The closed port is reused here as a free port for the local HTTP listener.
        int port = ClosedPort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // body is shared between this thread and the server task; Volatile reads and writes make a
        // change visible to the next request.
        string body = "";
        // Every request gets the current body. Stopping or closing the listener makes
        // GetContextAsync throw, and the catch ends the loop.
        Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    var bytes = Encoding.UTF8.GetBytes(Volatile.Read(ref body));
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        });
        try
        {
            TestConnection probe = null;
            Engine.Build(() =>
            {
                probe = Add<TestConnection>("TestConnection");
                Set(probe, "url", "http://127.0.0.1:" + port + "/");
                // A 0.2 s check period keeps each StepUntil wait short.
                Set(probe, "checkPeriod", 0.2f);
            });

            // An empty answer comes from a router, not from the internet.
            StepUntil(() => !probe.IsNetConnected());
            // An empty body counts as not connected.
            Assert.False(probe.IsNetConnected());
            // A non-empty body should make the probe report connected.
            Volatile.Write(ref body, "pong");
            StepUntil(() => probe.IsNetConnected());
            Assert.True(probe.IsNetConnected());
            // Once the listener stops, requests fail and the probe falls back to not connected.
            listener.Stop();
            StepUntil(() => !probe.IsNetConnected());
            Assert.False(probe.IsNetConnected());
        }
        finally { listener.Close(); }
    }

    // ---- logging ----

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void MonoDebugLogsAndDrawsRaysOnlyWhenItsSwitchIsOn(int isOn)
    {
        Engine.Reset();
        // The saved "isOn" value is the switch MonoDebug reads.
        PlayerPrefs.SetInt("isOn", isOn);

        // LogRed wraps the text in a #FF0000 colour tag and is shown only when the switch is on.
        // Log with false is never shown, even when the switch is on.
        MonoDebug.LogRed("Analytics Started!!!", true);
        MonoDebug.Log("not shown", false);
        // The ray from (1, 2, 0) with direction (0, 3, 0) is recorded as a line from (1, 2, 0) to
        // (1, 5, 0), and only when the switch is on.
        MonoDebug.DrawRay(new Vector3(1, 2, 0), new Vector3(0, 3, 0), Color.red);

        Assert.Equal(isOn == 1, Engine.Log.Contains("<color=#FF0000>Analytics Started!!!</color>"));
        Assert.DoesNotContain("not shown", Engine.Log);
        Assert.Equal(isOn == 1 ? new[] { (new Vector3(1, 2, 0), new Vector3(1, 5, 0), Color.red) } : new (Vector3, Vector3, Color)[0], Debug.Lines);
    }

    // ---- UI helpers ----

    [Theory]
    [InlineData(1024, 768, 0)]
    [InlineData(1920, 1080, 1)]
    [InlineData(2560, 1080, 2)]
    public void LayoutSpritesAndVariantsFollowTheScreenAspect(int width, int height, int bucket)
    {
        Engine.Reset();
        // The screen aspect picks the bucket: 1024 x 768 (1.33) is tab, 1920 x 1080 (1.78) is
        // wide, and 2560 x 1080 (2.37) is ultra-wide.
        Engine.SetScreen(width, height);
        var sprites = new[] { MakeSprite(), MakeSprite(), MakeSprite() };
        Image image = null;
        RectTransform panel = null;
        GameObject[] variants = null;
        GameObject onlyWide = null;
        Engine.Build(() =>
        {
            var canvas = new GameObject("Canvas");
            image = Add<Image>("Background");
            // The scaler sets the background sprite that matches the current bucket.
            canvas.AddComponent<UIScaler>().userInterfaces.Add(new UI { useScaling = true, image = image, sprites = new Sprites { tab = sprites[0], wide = sprites[1], ultraWide = sprites[2] } });
            panel = (RectTransform)new GameObject("Panel").transform;
            // The bucket's layout is applied to the panel: Left is bucket + 1, so offsetMin.x is
            // 1, 2 or 3, and Right 20 gives offsetMax.x of -20.
            Set(canvas.AddComponent<UIElementsReseter>(), "elements", new List<UIElement>
            {
                new UIElement { UI = panel, tab = Layout<TabElement>(1), wide = Layout<WideElement>(2), ultraWide = Layout<UltraWideElement>(3) }
            });
            variants = new[] { new GameObject("Tab"), new GameObject("Wide"), new GameObject("UltraWide") };
            onlyWide = new GameObject("OnlyWide");
            onlyWide.SetActive(false);
            // An object listed only as wide is shown on both wide and ultra-wide screens and stays
            // hidden on tablets.
            canvas.AddComponent<ScreenFormatUI>().objects = new[]
            {
                new ObjectsHolder { tablet = variants[0], wide = variants[1], ultraWide = variants[2] },
                new ObjectsHolder { wide = onlyWide },
            };
        });
        Engine.Step();

        Assert.Same(sprites[bucket], image.sprite);
        Assert.Equal(new Vector2(bucket + 1, 0), panel.offsetMin);
        Assert.Equal(-20f, panel.offsetMax.x);
        Assert.Equal(new[] { bucket == 0, bucket == 1, bucket == 2 }, variants.Select(v => v.activeSelf));
        Assert.Equal(bucket != 0, onlyWide.activeSelf);
    }

    static T Layout<T>(float left) where T : Element, new() => new T { useCurrentSetup = true, Left = left, Right = 20, Max = Vector2.one };

    [Fact]
    public void UiPoolMakesCopiesOfListedPrefabsOnly()
    {
        Engine.Reset();
        var prefab = Engine.Prefab("AchievementPanel");
        var other = Engine.Prefab("Other");
        var content = new GameObject("Content").transform;
        var pool = Add<UIPooler>("Pool");
        // The pool lists only AchievementPanel, with two copies per generated set.
        pool.itemsToPool = new List<UIPoolItem> { new UIPoolItem { pooledObject = prefab, parent = content, pooledAmount = 2 } };

        var copy = pool.CreateNewObject(prefab);
        // A prefab that is not in the list gives null and logs an error.
        Assert.Null(pool.CreateNewObject(other));
        pool.GenerateSet = true;
        // OnValidate with GenerateSet on builds the set and clears the flag: two pooled copies
        // plus the one made above give three children.
        pool.SendMessage("OnValidate");

        Assert.NotSame(prefab, copy);
        Assert.Same(content, copy.transform.parent);
        Assert.Equal(3, content.childCount);
        Assert.False(pool.GenerateSet);
        Assert.Contains("Error: No Other object in pool. Returning null", Engine.Log);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TutorialBoxPausesTheGameWhileShownAndHideResumesIt(bool useTrigger)
    {
        Engine.Reset();
        // The tutorial scene is registered so the box logs its tutorial step.
        Engine.AddScene("Tutorial_3.1");
        BuildAnalytics();
        BuildGlobal();
        BoxAnim box = null;
        Collider2D body = null, wall = null;
        Engine.Build(() =>
        {
            box = Add<BoxAnim>("Box");
            box.useTrigger = useTrigger;
            box.delay = 0.5f;
            box.bg = MakeLayout("Background");
            box.panel = MakeLayout("Panel");
            box.toDisable = new GameObject("Hint");
            body = Add<BoxCollider2D>("Body");
            // The body is on layer 8, which the global body mask marks; the wall stays on the
            // default layer and is ignored.
            body.gameObject.layer = 8;
            wall = Add<BoxCollider2D>("Wall");
        });
        Engine.Step();
        // Step 16 is logged at start-up.
        Assert.Contains(Analytics.Events, e => e.Name == "Tutorial" && (int)e.Params["step"] == 16);

        Engine.Run(1.4f);
        // A non-body collider entering does not pause the game.
        box.SendMessage("OnTriggerEnter2D", wall);
        Assert.Equal(1f, Time.timeScale);
        // In trigger mode a body entering pauses the game; otherwise the box pauses on its own
        // once another 0.2 s has passed.
        if (useTrigger) box.SendMessage("OnTriggerEnter2D", body);
        else Engine.Run(0.2f);
        Assert.Equal(0f, Time.timeScale);
        // The hint object is switched off only in trigger mode.
        Assert.Equal(!useTrigger, box.toDisable.activeSelf);
        // The show animation finishes in 0.3 s even with time scale at 0.
        Engine.Run(0.3f);
        Assert.Equal(1f, box.panel.scale, 3);
        Assert.Equal(1f, box.bg.color.a, 3);

        // Hide sets the time scale back to 1 and, after its animation, deactivates the panel and
        // the background.
        box.Hide();
        Engine.Run(0.3f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(box.panel.gameObject.activeSelf);
        Assert.False(box.bg.gameObject.activeSelf);
    }

    [Fact]
    public void SlidePanelsMoveOutAndBackAtTheirSpeed()
    {
        Engine.Reset();
        var slide = Add<SlideAnimation>("Rooms");
        // At 60 units per second, 0.25 s moves each room 15 units toward its outside position:
        // room 0 to x -15 and room 1 to y 15.
        slide.speed = 60f;
        foreach (var outside in new[] { new Vector2(-30, 0), new Vector2(0, 60) })
            slide.animatedObjects.Add(new AnimatedRectTransform { rectTransform = (RectTransform)new GameObject("Room").transform, standingPosition = Vector2.zero, outSidePosition = outside });
        var rooms = slide.animatedObjects.Select(a => a.rectTransform).ToArray();

        slide.MoveOutSide();
        Engine.Run(0.25f);
        Assert.Equal(-15f, rooms[0].anchoredPosition.x, 0);
        Assert.Equal(15f, rooms[1].anchoredPosition.y, 0);
        slide.MoveInSide();
        // Going back from 15 units away takes 0.25 s, so 0.5 s is enough to return to zero.
        Engine.Run(0.5f);
        Assert.Equal(new[] { Vector2.zero, Vector2.zero }, rooms.Select(r => r.anchoredPosition));
        slide.MoveOutSide();
        // The full 60-unit move takes 1 s, so 1.1 s reaches the outside positions exactly.
        Engine.Run(1.1f);
        Assert.Equal(new[] { new Vector2(-30, 0), new Vector2(0, 60) }, rooms.Select(r => r.anchoredPosition));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SwitchPadIsOnWhileABodyTouchesItAndOffShortlyAfter(bool oneSprite)
    {
        Engine.Reset();
        BuildGlobal();
        // In one-sprite mode the on and off sprites are the same object.
        Sprite on = MakeSprite(), off = oneSprite ? on : MakeSprite();
        OnOffButton pad = null;
        Collider2D body = null, wall = null;
        Engine.Build(() =>
        {
            pad = Add<OnOffButton>("Pad");
            pad.gameObject.AddComponent<SpriteRenderer>().sprite = off;
            pad.onSprite = on;
            pad.offSprite = off;
            body = Add<BoxCollider2D>("Body");
            body.gameObject.layer = 8;
            wall = Add<BoxCollider2D>("Wall");
        });
        Engine.Step();
        var rend = pad.GetComponent<SpriteRenderer>();

        // A collider that is not on the body layer leaves the pad off.
        pad.SendMessage("OnTriggerEnter2D", wall);
        Assert.False(pad.isOn);
        pad.SendMessage("OnTriggerEnter2D", body);
        Assert.True(pad.isOn);
        Assert.Same(on, rend.sprite);
        pad.SendMessage("OnTriggerExit2D", body);
        // After the body leaves, the pad is still on at 0.05 s and off by 0.15 s.
        Engine.Run(0.05f);
        Assert.True(pad.isOn);
        Engine.Run(0.1f);
        Assert.False(pad.isOn);
        Assert.Same(off, rend.sprite);
    }

    [Theory]
    [InlineData(SettingType.vibration)]
    [InlineData(SettingType.music)]
    [InlineData(SettingType.sound)]
    public void SettingToggleSavesItsFlagAndShowsIt(SettingType type)
    {
        Engine.Reset();
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance("PlayerGlobalSettings") as PlayerGlobalSettings;
        // SettingButton is built with new, not added as a component.
        var setting = new SettingButton { type = type, button = Add<Button>("Toggle"), image = Add<Image>("Icon"), onSprite = MakeSprite(), offSprite = MakeSprite() };
        // The starting value comes from the saved settings for this type.
        bool before = setting.IsOn;
        int stale = 0;
        setting.AddListener(() => stale++);
        // The second AddListener replaces the first: stale stays 0, so only this toggle runs on
        // click.
        setting.AddListener(() => { setting.IsOn = !setting.IsOn; setting.SetSprite(); });

        setting.button.onClick.Invoke();

        var saved = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        // A fresh settings instance shows the flipped flag, so the new value was saved.
        Assert.Equal(!before, type == SettingType.vibration ? saved.Vibro : type == SettingType.music ? saved.Music : saved.Sound);
        // After the flip, a setting that was off shows onSprite and one that was on shows
        // offSprite.
        Assert.Same(before ? setting.offSprite : setting.onSprite, setting.image.sprite);
        Assert.Equal(0, stale);
    }

    [Fact]
    public void SpriteAnimationLoopsItsFramesWhileEnabled()
    {
        Engine.Reset();
        var frames = new[] { MakeSprite(), MakeSprite(), MakeSprite() };
        SpriteAnimation anim = null;
        Engine.Build(() =>
        {
            anim = new GameObject("Hole", typeof(SpriteRenderer)).AddComponent<SpriteAnimation>();
            anim.sprites = frames;
            anim.frameTime = 0.1f;
        });
        var rend = anim.GetComponent<SpriteRenderer>();
        var seen = new List<int>();
        // Samples at 0.05, 0.15, 0.25, 0.35 and 0.45 s with 0.1 s frames give 0, 1, 2, 0, 1, so
        // the sequence loops.
        for (int i = 0; i < 5; i++) { Engine.Run(i == 0 ? 0.05f : 0.1f); seen.Add(Array.IndexOf(frames, rend.sprite)); }
        anim.gameObject.SetActive(false);
        // While the object is disabled the frame stays at 1; once it is enabled again, 0.05 s
        // shows frame 0, so the cycle restarts from the first frame.
        Engine.Run(0.2f);
        seen.Add(Array.IndexOf(frames, rend.sprite));
        anim.gameObject.SetActive(true);
        Engine.Run(0.05f);
        seen.Add(Array.IndexOf(frames, rend.sprite));

        Assert.Equal(new[] { 0, 1, 2, 0, 1, 1, 0 }, seen);
    }

    // Loop after loop, the animation keeps one coroutine running; the cycles do not pile up.
    [Fact]
    public void SpriteAnimationLoopsWithoutNesting()
    {
        Engine.Reset();
        SpriteAnimation anim = null;
        Engine.Build(() =>
        {
            anim = new GameObject("Hole", typeof(SpriteRenderer)).AddComponent<SpriteAnimation>();
            anim.sprites = new[] { MakeSprite(), MakeSprite() };
            anim.frameTime = 0.1f;
        });
        Engine.Run(2f);
        // After 2 s, about ten loops of two frames, the engine's private coroutine list still
        // holds a single entry.
        var running = (System.Collections.IList)typeof(Engine).GetField("coroutines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Equal(1, running.Count);
    }

    [Theory]
    [InlineData(4f, 2f, new[] { 2f, 3f, 1f })]
    [InlineData(-2.5f, -1f, new[] { 1.75f, -0.25f, 0.75f })]
    public void EndlessBackgroundWrapsItsTilesAroundTheCamera(float cameraX, float cameraY, float[] tiles)
    {
        Engine.Reset();
        Transform cam = null;
        SpriteCycle cycle = null;
        Engine.Build(() =>
        {
            cam = new GameObject("Camera", typeof(Camera)).transform;
            cam.tag = "MainCamera";
            cycle = new GameObject("Background").AddComponent<SpriteCycle>();
            for (int i = 0; i < 3; i++)
            {
                var tile = new GameObject("Tile").AddComponent<SpriteRenderer>();
                // With the default 100 pixels per unit, each 100-pixel sprite is one unit wide.
                tile.sprite = MakeSprite();
                tile.transform.SetParent(cycle.transform);
                cycle.spriteRenderers.Add(tile);
            }
            cycle.gameObject.AddComponent<SpriteCycleParallax>().factor = new Vector2(0.5f, 0.5f);
        });
        cam.position = new Vector3(cameraX, cameraY, -10);
        Engine.Step();

        Assert.Equal(tiles, cycle.spriteRenderers.Select(r => (float)Math.Round(r.transform.localPosition.x, 3)));
        // A parallax factor of 0.5 puts the background at half the camera's height: y 2 gives 1,
        // and y -1 gives -0.5.
        Assert.Equal(cameraY * 0.5f, cycle.transform.localPosition.y, 3);
    }

    [Theory]
    [InlineData(1f, 0f, 270f)]
    [InlineData(-1f, 1f, -45f)]
    public void EffectRelaysAndFollowersDoWhatTheirCallersExpect(float normalX, float normalY, float degrees)
    {
        Engine.Reset();
        var heard = new List<string>();
        Callback middle = () => heard.Add("slideMiddle"), start = () => heard.Add("slideStart"), shockwave = () => heard.Add("gameOverSW");
        Messenger.AddListener("slideMiddle", middle);
        Messenger.AddListener("slideStart", start);
        Messenger.AddListener("gameOverSW", shockwave);
        // The finally block removes the listeners, so later tests do not hear these events.
        try
        {
            var target = new GameObject("Fighter").transform;
            target.position = new Vector3(normalX, normalY, 0);
            Mark mark = null;
            RotateTextureSheet sheet = null;
            ContentSetter content = null;
            RectTransform list = null;
            Engine.Build(() =>
            {
                var panel = Add<SlidePanelMiddle>("SlidePanel");
                panel.gameObject.AddComponent<GameOverSWCallBack>();
                mark = Add<Mark>("Mark");
                mark.target = target;
                mark.yOffset = 1f;
                list = (RectTransform)new GameObject("List").transform;
                // The content copies the list's width, 300 or -300, but its height is expected to
                // be 100, not the list's 50.
                list.sizeDelta = new Vector2(300 * normalX, 50);
                content = Add<ContentSetter>("Content");
                content.targetRect = list;
                var sparks = new GameObject("Sparks");
                // The sparks start inactive so the rotation is applied when they are enabled,
                // after the normal is set.
                sparks.SetActive(false);
                sheet = sparks.AddComponent<RotateTextureSheet>();
                sheet.systemWithSheet = new[] { Add<ParticleSystem>("Sheet") };
                // The rotation type depends on the sign of normalY: type2 when it is positive,
                // type1 otherwise.
                sheet.type = normalY > 0 ? RotateTextureSheet.rotType.type2 : RotateTextureSheet.rotType.type1;
            });
            var relay = UnityEngine.Object.FindObjectOfType<SlidePanelMiddle>();
            // These four calls should give the three events in this order and leave the relay's
            // object inactive.
            relay.Middle();
            relay.ResetTimeScale();
            relay.SendMessage("OnParticleSystemStopped");
            relay.End();
            sheet.normal = new Vector2(normalX, normalY);
            sheet.gameObject.SetActive(true);
            Engine.Step();

            Assert.Equal(new[] { "slideMiddle", "slideStart", "gameOverSW" }, heard);
            Assert.False(relay.gameObject.activeSelf);
            Assert.Equal(normalY + 1.7f, mark.transform.position.y, 4);
            Assert.Equal(1f, mark.transform.up.y, 4);
            Assert.Equal(new Vector2(300 * normalX, 100), ((RectTransform)content.transform).sizeDelta);
            // The start rotation is in radians: 270° is about 4.712 for the normal (1, 0), and
            // -45° is about -0.785 for (-1, 1).
            Assert.Equal(degrees * Mathf.PI / 180f, sheet.systemWithSheet[0].main.startRotation.constant, 3);
        }
        finally
        {
            Messenger.RemoveListener("slideMiddle", middle);
            Messenger.RemoveListener("slideStart", start);
            Messenger.RemoveListener("gameOverSW", shockwave);
        }
    }
}
