/*
 * Spawns the local player and runs the pre-match countdown, online through Photon and offline
 * locally. Online, each client instantiates its own character, on the left for the master and on
 * the right otherwise, then tells every client through the Loaded RPC. Once both loaded flags are
 * set, a client runs StartTimer, and only the master sends StartGame to everyone via the server.
 * Offline, the character comes from Resources and StartTimer calls StartGame directly. StartGame
 * lifts the input blocker and broadcasts startSpawn, and the room and disconnect callbacks show
 * the win or lose panel or return to the menu.
 */
using System.Collections;
using Person;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Ragdoll.Settings;
using Ragdoll.Targets;
using Ragdoll.Roulette;

public class MultiplayerManager : MonoBehaviourPunCallbacks, IInRoomCallbacks
{
    /// <summary>
    /// Static delegate invoked only in the offline branch of Start, after the local player exists.
    /// </summary>
    internal static PlayerMasterInstantiating instantiating;

    public GameSettingsMenu settingsMenu;
    [Header("Multiplayer Setup")]
    public Transform left;
    public Transform right;
    public GameObject ping;
    public GameObject inputBlocker;
    public GraphicRaycaster raycaster;
    public Text counter;
    public GameObject clock;
    public bool skipCounter;
    public ResultsHandler results;

    /// <summary>
    /// Set by Loaded, and both must be true before the countdown starts online.
    /// </summary>
    bool p1Loaded;
    bool p2Loaded;

    void Start()
    {
        if (PlayerGlobalSettings.Instance != null)
            PlayerGlobalSettings.Instance.LoadSelectedCharacter();

        if (PhotonNetwork.IsConnected)
        {
            AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.waitCharacters);
            if (GlobalController.instance.gameSettings.showPing) ping.gameObject.SetActive(true);
            else ping.gameObject.SetActive(false);
            // Input stays blocked and UI raycasts stay off until StartGame runs.
            inputBlocker.SetActive(true);
            raycaster.enabled = false;
            if (Person.Player.LocalPlayerInstance == null)
            {
                MonoDebug.Log("We are Instantiating LocalPlayer");
                DailyQuestData.Instance.AddStatistic(DailyStatName.charPlayed, PlayerGlobalSettings.Instance.GetCurrentType().ToString());
                if (PhotonNetwork.IsMasterClient)
                {
                    // The prefab is looked up by the character type name, and the chained
                    // assignment also stores the networked object as the local instance.
                    GameObject obj = Person.Player.LocalPlayerInstance = PhotonNetwork.Instantiate(PlayerGlobalSettings.Instance.GetCurrentType().ToString(), left.position, Quaternion.identity, 0);
                    FindObjectOfType<InputSelector>().pl = obj.GetComponent<Person.Player>();
                }
                else
                {
                    GameObject obj = Person.Player.LocalPlayerInstance = PhotonNetwork.Instantiate(PlayerGlobalSettings.Instance.GetCurrentType().ToString(), right.position, Quaternion.identity, 0);
                    FindObjectOfType<InputSelector>().pl = obj.GetComponent<Person.Player>();
                }
                OnPlayerInstantiated();
            }
            else
            {
                // A local instance already exists, so a second spawn is skipped.
                MonoDebug.Log("Ignoring scene load");
            }
        }
        else
        {
            StaticSettings.IsGameStarted = false;
            var findPL = FindObjectsOfType<Person.Player>();
            // Spawns when the scene has no Player, or exactly one and it is a bot; any other mix
            // leaves the scene's players as they are.
            if (findPL.Length == 0 || (findPL[0].current.type == TargetType.Bot && findPL.Length == 1))
            {
                GameObject obj = Instantiate(Resources.Load(PlayerGlobalSettings.Instance.GetCurrentType().ToString()), left.position, Quaternion.identity) as GameObject;
                FindObjectOfType<InputSelector>().pl = obj.GetComponent<Person.Player>();
                Person.Player.LocalPlayerInstance = obj;
                //daily quest statistics
                DailyQuestData.Instance.AddStatistic(DailyStatName.charPlayed, PlayerGlobalSettings.Instance.GetCurrentType().ToString());
            }
            if (SceneManager.GetActiveScene().name == "Tutorial_3.2")
            {
                Person.Player.LocalPlayerInstance.GetComponent<Ragdoll.HealthSystem.Health>().health = 10;
            }
            // Runs before OnPlayerInstantiated, so listeners see the player before the countdown
            // starts.
            if (instantiating != null) instantiating.Invoke();
            OnPlayerInstantiated();

            // Offline with skipCounter set, input is never blocked here.
            if (!skipCounter) inputBlocker.SetActive(true);
            ping.gameObject.SetActive(false);
        }
    }
    private void OnPlayerInstantiated()
    {
        if (PhotonNetwork.IsConnected)
        {
            // Sent to All, so the sender also runs Loaded for itself; each client counts both its
            // own report and the other player's.
            photonView.RPC("Loaded", RpcTarget.All, PhotonNetwork.LocalPlayer.ActorNumber);
        }
        else
        {
            StartCoroutine(StartTimer());
        }
    }

    [PunRPC]
    private void Loaded(int actorID)
    {
        MonoDebug.Log(actorID + " loaded");
        // Any actor number other than 1 sets p2Loaded.
        if (actorID == 1) p1Loaded = true;
        else p2Loaded = true;
        CheckAllPlayers();
    }

    private void CheckAllPlayers()
    {
        if (p1Loaded && p2Loaded)
        {
            StartCoroutine(StartTimer());
        }
    }

    IEnumerator StartTimer()
    {
        clock.SetActive(false);
        if (!skipCounter)
        {
            // Shows 3, 2, 1 one real-time second apart, so a changed timeScale does not stretch
            // the count.
            for (int i = 3; i > 0; i--)
            {
                AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.startTimerSecond);
                counter.text = i.ToString();
                yield return new WaitForSecondsRealtime(1);
            }
            AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.startTimerEnd);

            // Vibration follows the player's Vibro setting.
            if (PlayerGlobalSettings.Instance.Vibro)
            {
                AndroidVibration.Vibrate(new long[] { 0, 100, 100, 100 }, -1);
            }
        }

        if (PhotonNetwork.IsMasterClient)
        {
            // Only the master starts the game online; AllViaServer routes the call through the
            // server to every client, the master included.
            photonView.RPC("StartGame", RpcTarget.AllViaServer);
        }
        if (!PhotonNetwork.IsConnected)
        {
            // Offline there is no RPC, so the method is called directly.
            StartGame();
        }
    }

    [PunRPC]
    private void StartGame()
    {
        inputBlocker.SetActive(false);
        raycaster.enabled = true;
        Messenger.Broadcast("startSpawn");
        if (PhotonNetwork.IsConnected)
        {
            // Online, the roulette manager is told about a match with people; offline, only the
            // static started flag is set.
            if (RouletteModManager.instance != null) RouletteModManager.instance.OnPlayWithPeople();
        }
        else StaticSettings.IsGameStarted = true;
    }

    void Update()
    {
        // Every frame, the indicator is shown above 300 ms ping and hidden otherwise; online, this
        // overrides the showPing choice made in Start.
        if (PhotonNetwork.IsConnected && PhotonNetwork.GetPing() > 300)
        {
            if (!ping.gameObject.activeInHierarchy)
                ping.SetActive(true);
        }
        else
        {
            if (ping.gameObject.activeInHierarchy)
                ping.SetActive(false);
        }
    }

    IEnumerator IosVibrate()
    {
        // Three medium taps spaced by 0.1 s of scaled time.
        TapticEngine.TriggerMedium();
        yield return new WaitForSeconds(.1f);
        TapticEngine.TriggerMedium();
        yield return new WaitForSeconds(.1f);
        TapticEngine.TriggerMedium();
    }
    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        MonoDebug.Log("OnPhotonPlayerDisconnected() " + otherPlayer.NickName);

        if (PhotonNetwork.IsMasterClient)
        {
            MonoDebug.Log("OnPhotonPlayerDisconnected isMasterClient " + PhotonNetwork.IsMasterClient);
        }
        // The remaining player is treated as the winner, with the death camera on their own
        // character.
        Messenger<Transform>.Broadcast("updateDeathCamTarget", Person.Player.LocalPlayerInstance.transform);
        Messenger<bool>.Broadcast("winPanel", true);
    }

    public override void OnLeftRoom()
    {
        // Leaving before the results are over counts as a loss.
        if (!results.gameOver)
        {
            if (Person.Player.LocalPlayerInstance != null)
                Messenger<Transform>.Broadcast("updateDeathCamTarget", Person.Player.LocalPlayerInstance.transform);
            Messenger<bool>.Broadcast("losePanel", true);
        }
    }
    public override void OnDisconnected(DisconnectCause cause)
    {
        // Skipped while an ad is showing; the return to the menu goes through the ResultsHandler
        // found in the scene, not the results field.
        if (!results.showingAds)
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            FindObjectOfType<ResultsHandler>().FaderToMenu(false);
        }
    }
    public override void OnEnable()
    {
        // Overrides the base registration, so this call is what puts the component on Photon's
        // callback list.
        PhotonNetwork.AddCallbackTarget(this);
    }
    public override void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }
}
