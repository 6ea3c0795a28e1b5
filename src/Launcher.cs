/*
 * Runs matchmaking from the menu: the chosen game mode either loads a single-player level, or
 * connects to Photon and joins a random two-player room, creating one when none is free. Once in a
 * room, each client buffers its avatar and upgrade data by RPC. When SetReceived has counted both
 * players' upgrades, the master loads a PvP arena that Photon syncs to the other client. Update
 * counts the time spent waiting with fewer than two players and, after timeToLoadSingle,
 * disconnects so OnDisconnected falls back to a bot match. When a player leaves, the room is
 * closed and left, and OnLeftRoom reconnects to matchmaking.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using Project.SceneManager;
using Ragdoll.Settings;
using Ragdoll.Upgrades;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions.Managers;
using Vector2 = UnityEngine.Vector2;

public class Launcher : MonoBehaviourPunCallbacks
{
    [Tooltip("The maximum number of players per room. When a room is full, it can't be joined by new players and so new room will be created")]
    private byte MaxPlayersPerRoom = 2;
    public ServerSettings settings;

    private PhotonView pView;

    private bool isConnecting;

    /// <summary>
    /// Seconds spent connected with fewer than MaxPlayersPerRoom players; reset each time the
    /// master server is reached.
    /// </summary>
    private float timeToLoadSingle;
    /// <summary>
    /// Set once the wait times out, so Update disconnects only once and OnDisconnected knows to
    /// start a bot game.
    /// </summary>
    private bool afterTimeOutSingle;
    private bool backPressed;
    /// <summary>
    /// Counts SetReceived calls; reaching 2 means both players' upgrade data arrived.
    /// </summary>
    private int upgradesReceived;

    private void Awake()
    {
        // Lets the master's PhotonNetwork.LoadLevel in LoadArena move every client in the room to
        // the same scene.
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    private void Start()
    {
        pView = GetComponent<PhotonView>();

        // Results from a previous match are cleared each time this scene starts.
        PlayerGlobalSettings.Instance.matchPoints = 0;
        PlayerGlobalSettings.Instance.matchData.Clear();
        PlayerGlobalSettings.Instance.pvpPlayedLevels.Clear();

        if (PhotonNetwork.IsConnected)
        {
            // Coming back while still inside a room: the room is closed and left, and OnLeftRoom
            // then calls Connect to search again.
            if (PhotonNetwork.InRoom)
            {
                PhotonNetwork.CurrentRoom.IsOpen = false;
                PhotonNetwork.CurrentRoom.IsVisible = false;
                PhotonNetwork.LeaveRoom();
            }
            else
            {
                Connect();
            }
        }
        else
        {
            if (!PhotonNetwork.IsConnected && PlayerGlobalSettings.Instance.isFromPvp)
            {
                Connect();
            }
            else
            {
                // Otherwise nothing connects until the level manager reports a mode through
                // onPlayGame.
                LevelManager.onPlayGame += StartGame;
            }
        }
    }

    private void OnDestroy()
    {
        if (LevelManager.onPlayGame != null)
        {
            LevelManager.onPlayGame -= StartGame;
        }
    }

    private void StartGame(int _index)
    {
        switch (_index)
        {
            // Index 2 starts PvP against people, and index 5 marks a bot game but still connects;
            // any other index loads a single-player level.
            case 2:
                StaticSettings.IsThisGameThisBot = false;
                PlayerGlobalSettings.Instance.WinCountForAdsPvP = 0;
                Connect();
                break;
            case 5:
                StaticSettings.IsThisGameThisBot = true;
                PlayerGlobalSettings.Instance.WinCountForAdsPvP = 0;

                Connect();
                break;
            default:
                PlayerGlobalSettings.Instance.isFromPvp = false;
                UpgradesData.Instance?.SetBotUpgrades();
                StartCoroutine(LoadSingle());

                break;
        }
    }

    public void Connect()
    {
        // Without internet the mode falls back to a one-bot game. StartGame(1) takes the default
        // branch, which clears isFromPvp and starts LoadSingle, and the line after it sets
        // isFromPvp back to true before the delayed scene load.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            StaticSettings.IsThisGameThisBot = true;
            StaticSettings.botCount = 1;
            BotSkinManager.SetRandomBotObject();
            StartGame(1);
            PlayerGlobalSettings.Instance.isFromPvp = true;
            return;
        }

        isConnecting = true;

        if (PhotonNetwork.IsConnected)
        {
            // Already connected: message handling resumes, and a random room is joined only from
            // the lobby; otherwise the callbacks below take over.
            PhotonNetwork.IsMessageQueueRunning = true;

            if (PhotonNetwork.InLobby)
            {
                PhotonNetwork.JoinRandomRoom();
            }
        }
        else
        {
            // The game version combines the multiplayer version setting with the app version, so
            // only clients with the same combination are matched.
            PhotonNetwork.GameVersion = GlobalController.instance.gameSettings.OverallMultiVersion + Application.version;
            settings.AppSettings.AppVersion = PhotonNetwork.GameVersion;
            PhotonNetwork.UseRpcMonoBehaviourCache = true;
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    public override void OnJoinedLobby()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnConnectedToMaster()
    {
        // Only connections started by Connect go on to join a room.
        if (isConnecting)
        {
            PhotonNetwork.KeepAliveInBackground = GlobalController.instance.gameSettings.photonTimeOut;

            if (GlobalController.instance.gameSettings.changeRate)
            {
                PhotonNetwork.SendRate = GlobalController.instance.gameSettings.sendRate;
                PhotonNetwork.SerializationRate = GlobalController.instance.gameSettings.sendRateOnSerialize;
            }

            PhotonNetwork.JoinRandomRoom();
        }
        timeToLoadSingle = 0;
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        MonoDebug.Log("OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one", true);
        // A null room name lets the server assign one; the room is capped at two players.
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = MaxPlayersPerRoom });
    }

    public override void OnLeftRoom()
    {
        Connect();
    }

    public override void OnJoinedRoom()
    {
        AvatarManager _avManager = FindObjectOfType<AvatarManager>();
        // Buffered RPCs also reach players who join later, so both clients end up with each
        // other's avatar and upgrades.
        PhotonView.Get(_avManager).RPC("SetAvatar", RpcTarget.AllBuffered, PhotonNetwork.LocalPlayer.ActorNumber, _avManager.GetHeroType().ToString());

        // The second player to arrive closes the room; on the first player's side,
        // OnPlayerEnteredRoom closes it when that client is master.
        if (PhotonNetwork.PlayerList.Length == 2)
        {
            SetMPSettings();
        }

        // The local upgrade list travels as JSON with the sender's actor number, which
        // SetUpgradeSettings uses to skip its own copy.
        var json = JsonConvert.SerializeObject(UpgradesData.Instance.localPlayer);
        pView.RPC("SetUpgradeSettings", RpcTarget.AllBuffered, json, PhotonNetwork.LocalPlayer.ActorNumber);
    }

    public override void OnPlayerEnteredRoom(Player otherPlayer)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            SetMPSettings();
        }
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        // Stops a pending LoadArena or LoadSingle so the remaining player is not sent into a match
        // alone.
        StopAllCoroutines();
        AvatarManager _avManager = FindObjectOfType<AvatarManager>();
        _avManager.DisableAvatars();
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.CurrentRoom.IsOpen = false;
            PhotonNetwork.CurrentRoom.IsVisible = false;
        }
        // Leaving triggers OnLeftRoom, which reconnects to look for a new opponent.
        PhotonNetwork.LeaveRoom();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.LogError("Disconnect cause: " + cause);

        // A back press or a client timeout returns to the menu, and a disconnect forced by the
        // wait timeout starts a bot game; any other cause leaves the scene as is.
        if (backPressed || cause == DisconnectCause.ClientTimeout)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        }
        else
        {
            if (afterTimeOutSingle)
            {
                StaticSettings.IsThisGameThisBot = true;
                StaticSettings.botCount = 1;
                BotSkinManager.SetRandomBotObject();

                StartGame(1);
                PlayerGlobalSettings.Instance.isFromPvp = true;
            }
        }
    }

    IEnumerator LoadSingle()
    {
        Project.SceneManager.SceneManager sceneManager = new Project.SceneManager.SceneManager();

        // The scene is chosen only after the delay and loaded without Photon, as a bot game.
        yield return new WaitForSeconds(GlobalController.instance.gameSettings.delayBeforeSceneLoad);
        string sceneName = sceneManager.GetLevel();
        StaticSettings.IsThisGameThisBot = true;

        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }

    IEnumerator LoadArena()
    {
        yield return new WaitForSeconds(GlobalController.instance.gameSettings.delayBeforeSceneLoad);
        // Uses arena index 0 unless random selection is on; Random.Range with ints excludes the
        // length, so three scenes give 0, 1 or 2.
        int random = 0;

        if (GlobalController.instance.gameSettings.pvpLevels.random)
        {
            random = Random.Range(0, GlobalController.instance.gameSettings.pvpLevels.sceneNames.Length);
        }

        PhotonNetwork.LoadLevel(GlobalController.instance.gameSettings.pvpLevels.sceneNames[random]);
    }

    public void BackButton()
    {
        LevelManager levelManager = FindObjectOfType<LevelManager>();
        if (PhotonNetwork.IsConnected)
        {
            if (levelManager != null)
                levelManager.Cansel(false);
            // Marks the disconnect as user-initiated so OnDisconnected goes to the menu.
            backPressed = true;
            PhotonNetwork.Disconnect();
        }
        else
        {
            if (levelManager != null)
            {
                levelManager.Cansel(true);
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
            }
        }
    }

    [PunRPC]
    void SetUpgradeSettings(string json, int id)
    {
        // Every client receives each player's upgrades, including its own; only the other player's
        // are stored, but both count toward upgradesReceived.
        if (!GlobalController.instance.IsLocal(id))
        {
            UpgradesData.Instance.SetOtherMultiUpgrades(JsonConvert.DeserializeObject<UpgradesList>(json));
        }

        SetReceived();
    }

    [PunRPC]
    void SetReceived()
    {
        PlayerGlobalSettings.Instance.isFromPvp = true;
        StaticSettings.IsThisGameThisBot = false;
        // Each client counts its own upgrade RPC and its opponent's, so 2 is reached on both
        // sides, but only the master starts loading the arena.
        upgradesReceived++;

        if (upgradesReceived == 2)
        {
            if (PhotonNetwork.IsMasterClient)
            {
                StartCoroutine(LoadArena());
            }
        }
    }

    void SetMPSettings()
    {
        PhotonNetwork.CurrentRoom.IsOpen = false;
        PhotonNetwork.CurrentRoom.IsVisible = false;
    }

    private void Update()
    {
        if (PhotonNetwork.IsConnected)
        {
            // The wait timer runs only while the room is not full.
            if (PhotonNetwork.PlayerList.Length < MaxPlayersPerRoom)
            {
                timeToLoadSingle += Time.deltaTime;
            }
        }

        // Once timeToLoadSingle is reached while connected, the disconnect is forced, and
        // afterTimeOutSingle keeps it from repeating.
        if (timeToLoadSingle >= GlobalController.instance.gameSettings.timeToLoadSingle && !afterTimeOutSingle)
        {
            if (PhotonNetwork.IsConnected)
            {
                afterTimeOutSingle = true;
                PhotonNetwork.Disconnect();
            }
        }
    }

    #region MonoBehaviourPunCallbacks Callbacks

    public override void OnEnable()
    {
        // Registers for Photon callbacks while enabled; the registration is removed when disabled.
        PhotonNetwork.AddCallbackTarget(this);
    }

    public override void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    #endregion
}
