// Stand-in for Photon PUN's PhotonNetwork: a loopback server with this one client; nobody else ever joins a room.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        enum Net { Disconnected, ConnectingToMaster, ConnectedToMaster, Joining, Joined, Leaving, Disconnecting }

        const short NoRandomMatchFound = 32760;
        static Net state;
        static Room room;
        static Player localPlayer;
        static int epoch, spawnSerial, spawnActor, lastSpawnSerial;
        static bool spawning;
        static AsyncOperation levelLoading;
        static float levelProgress;
        static readonly List<object> targets = new List<object>();
        static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        static readonly Dictionary<int, int> lastSubId = new Dictionary<int, int>();
        static readonly List<GameObject> instantiated = new List<GameObject>();
        static readonly Dictionary<Type, MethodInfo[]> rpcMethods = new Dictionary<Type, MethodInfo[]>();

        static PhotonNetwork() { Engine.Resetting += Clear; Clear(); }

        static void Clear()
        {
            state = Net.Disconnected;
            room = null;
            localPlayer = new Player { IsLocal = true };
            epoch++;
            spawning = false;
            levelLoading = null;
            levelProgress = 0f;
            targets.Clear(); views.Clear(); lastSubId.Clear(); instantiated.Clear();
            GameVersion = null;
            AutomaticallySyncScene = false;
            UseRpcMonoBehaviourCache = false;
            IsMessageQueueRunning = true;
            KeepAliveInBackground = 60f;
            SendRate = 30;
            SerializationRate = 10;
        }

        // ---- settings: plain state ----
        public static string GameVersion { get; set; }
        public static bool AutomaticallySyncScene { get; set; }
        public static bool UseRpcMonoBehaviourCache { get; set; }
        /// <summary>
        /// Only stored: setting it to false does not hold back the next-frame callbacks, events or
        /// RPCs scheduled by Soon, unlike PUN, where incoming messages wait until it is true again.
        /// </summary>
        public static bool IsMessageQueueRunning { get; set; }
        public static float KeepAliveInBackground { get; set; }
        /// <summary>
        /// Nothing in this file reads SendRate or SerializationRate, and nothing here calls
        /// OnPhotonSerializeView as PUN does.
        /// </summary>
        public static int SendRate { get; set; }
        public static int SerializationRate { get; set; }

        // ---- state ----
        public static bool IsConnected => state != Net.Disconnected;
        public static bool InRoom => state == Net.Joined;
        public static bool InLobby => false; // the scripts never call JoinLobby
        public static Room CurrentRoom => room;
        public static Player LocalPlayer => localPlayer;
        public static bool IsMasterClient => room != null && room.masterClientId == localPlayer.ActorNumber;
        public static Player MasterClient => room == null ? null : PlayerOf(room.masterClientId);
        public static Player[] PlayerList => room == null ? new Player[0] : room.players.Values.OrderBy(p => p.ActorNumber).ToArray();
        /// <summary>
        /// Counts only the current room here, while PUN reports the players in all rooms of the
        /// application from server statistics.
        /// </summary>
        public static int CountOfPlayersInRooms => room == null ? 0 : room.PlayerCount;
        /// <summary>
        /// Always 0 here; PUN returns the measured round-trip time to the server.
        /// </summary>
        public static int GetPing() => 0;

        public static float LevelLoadingProgress
        {
            get
            {
                if (levelLoading != null)
                {
                    levelProgress = levelLoading.progress;
                    if (levelLoading.isDone) levelLoading = null;
                }
                else if (levelProgress > 0f) levelProgress = 1f;
                return levelProgress;
            }
        }

        internal static Player PlayerOf(int actorNr) => room != null && room.players.TryGetValue(actorNr, out var p) ? p : null;

        // ---- connection and matchmaking: answers arrive on the next frame ----
        public static bool ConnectUsingSettings()
        {
            if (state != Net.Disconnected)
            {
                Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
                return false;
            }
            state = Net.ConnectingToMaster;
            Soon(() =>
            {
                state = Net.ConnectedToMaster;
                Dispatch<IConnectionCallbacks>(t => t.OnConnected());
                Dispatch<IConnectionCallbacks>(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public static void Disconnect()
        {
            if (state == Net.Disconnected || state == Net.Disconnecting) return;
            state = Net.Disconnecting;
            epoch++;
            Soon(() =>
            {
                LeaveRoomLocally();
                state = Net.Disconnected;
                Dispatch<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        public static bool JoinRandomRoom()
        {
            if (!CanMatchmake("JoinRandomRoom")) return false;
            state = Net.Joining;
            // Always fails a frame later with error code 32760 and the state back at
            // ConnectedToMaster, since no room exists to join; a room here is only ever made by
            // CreateRoom.
            Soon(() =>
            {
                state = Net.ConnectedToMaster;
                Dispatch<IMatchmakingCallbacks>(t => t.OnJoinRandomFailed(NoRandomMatchFound, "No match found"));
            });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!CanMatchmake("CreateRoom")) return false;
            state = Net.Joining;
            Soon(() =>
            {
                room = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, roomOptions);
                localPlayer.ActorNumber = 1;
                room.players[1] = localPlayer;
                room.masterClientId = 1;
                state = Net.Joined;
                Dispatch<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
                Dispatch<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
            });
            return true;
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (state != Net.Joined)
            {
                Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room. Current state: " + state);
                return false;
            }
            state = Net.Leaving;
            Soon(() =>
            {
                LeaveRoomLocally();
                state = Net.ConnectingToMaster;
                Soon(() => { state = Net.ConnectedToMaster; Dispatch<IConnectionCallbacks>(t => t.OnConnectedToMaster()); });
                Dispatch<IMatchmakingCallbacks>(t => t.OnLeftRoom());
            });
            return true;
        }

        static bool CanMatchmake(string op)
        {
            if (state == Net.ConnectedToMaster) return true;
            Debug.LogError(op + " failed. Client is in state " + state + " (must be connected to the Master Server for matchmaking).");
            return false;
        }

        // Like PUN, leaving the room destroys what PhotonNetwork instantiated.
        static void LeaveRoomLocally()
        {
            if (room == null) return;
            room = null;
            localPlayer.ActorNumber = -1;
            foreach (var go in instantiated) if (go != null) UnityEngine.Object.Destroy(go);
            instantiated.Clear();
        }

        /// <summary>
        /// AutomaticallySyncScene is not consulted: unlike PUN, the loaded scene is not passed on
        /// to other clients, of which there are none.
        /// </summary>
        public static void LoadLevel(string levelName)
        {
            levelProgress = 0f;
            levelLoading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName);
        }

        // ---- callback targets ----
        public static void AddCallbackTarget(object target)
        {
            if (target is null || targets.Contains(target)) return;
            targets.Add(target);
        }

        public static void RemoveCallbackTarget(object target) => targets.Remove(target);

        static bool Alive(object o) => !(o is UnityEngine.Object u) || u != null;

        static void Dispatch<T>(Action<T> call) where T : class
        {
            targets.RemoveAll(t => !Alive(t));
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var list = new List<T>();
            foreach (var t in targets) if (t is T c && Alive(t) && seen.Add(t)) list.Add(c);
            // Unlike PUN, which calls registered targets only, every active and enabled
            // MonoBehaviourPunCallbacks in the scene is called too, even one whose OnEnable
            // override skipped the base call; seen stops a double call.
            foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                if (mb.isActiveAndEnabled && mb is T c && seen.Add(mb)) list.Add(c);
            foreach (var t in list)
            {
                if (!Alive(t)) continue;
                try { call(t); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Soon(Action action)
        {
            int e = epoch;
            Engine.Later(() => { if (e == epoch) action(); });
        }

        // ---- events ----
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom)
            {
                Debug.LogWarning("RaiseEvent(" + eventCode + ") failed. Your event is not being sent! Check if your are in a Room");
                return false;
            }
            var receivers = raiseEventOptions == null ? ReceiverGroup.Others : raiseEventOptions.Receivers;
            // Others, the default, reaches no one, since no other client exists; All, and
            // MasterClient when this client is the master, come back to this client on the next
            // frame.
            if (receivers == ReceiverGroup.All || (receivers == ReceiverGroup.MasterClient && IsMasterClient))
            {
                var data = new EventData { Code = eventCode, CustomData = eventContent, Sender = localPlayer.ActorNumber };
                Soon(() => Dispatch<IOnEventCallback>(t => t.OnEvent(data)));
            }
            return true;
        }

        // ---- instantiation and views ----
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current state: " + state);
                return null;
            }
            return Spawn(prefabName, position, rotation, localPlayer.ActorNumber);
        }

        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom || !IsMasterClient)
            {
                Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be the MasterClient in a room. Current state: " + state);
                return null;
            }
            return Spawn(prefabName, position, rotation, 0);
        }

        static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int actorNr)
        {
            var prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
                return null;
            }
            var saved = (spawning, spawnActor, spawnSerial);
            int serial = ++lastSpawnSerial;
            (spawning, spawnActor, spawnSerial) = (true, actorNr, serial);
            GameObject go;
            try { go = UnityEngine.Object.Instantiate(prefab, position, rotation); }
            finally { (spawning, spawnActor, spawnSerial) = saved; }
            foreach (var view in go.GetComponentsInChildren<PhotonView>(true)) if (view.spawnSerial != serial) SetUpSpawned(view, serial, actorNr);
            instantiated.Add(go);
            return go;
        }

        static void SetUpSpawned(PhotonView view, int serial, int actorNr)
        {
            view.spawnSerial = serial;
            view.SetOwner(actorNr);
            view.ViewID = AllocateViewID(actorNr);
        }

        public static void Destroy(GameObject targetGo)
        {
            // Only a missing PhotonView is refused; unlike PUN, ownership is not checked, though
            // the message names it.
            if (targetGo == null || targetGo.GetComponentInChildren<PhotonView>(true) == null)
            {
                Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor MasterClient taking over for owner who left, or it has no PhotonView: " + targetGo);
                return;
            }
            instantiated.Remove(targetGo);
            UnityEngine.Object.Destroy(targetGo);
        }

        static int AllocateViewID(int actorNr)
        {
            lastSubId.TryGetValue(actorNr, out int n);
            for (int i = 0; i < 999; i++)
            {
                n = n % 999 + 1;
                int id = actorNr * 1000 + n;
                if (FindView(id) is null) { lastSubId[actorNr] = n; return id; }
            }
            Debug.LogError("AllocateViewID() failed. The max number of PhotonViews is 999 per player (and for the scene).");
            return 0;
        }

        // A view that wakes up outside PhotonNetwork.Instantiate is a scene view: it keeps its ViewID, or gets a
        // free scene ID when it has none or shares one with another live view (a copy made by Object.Instantiate).
        internal static void ViewAwake(PhotonView view)
        {
            if (spawning) { SetUpSpawned(view, spawnSerial, spawnActor); return; }
            int id = view.ViewID;
            if (id != 0 && views.TryGetValue(id, out var other) && !ReferenceEquals(other, view) && other != null) id = 0;
            view.ViewID = id != 0 ? id : AllocateViewID(0);
        }

        internal static void RegisterView(PhotonView view)
        {
            int id = view.ViewID;
            if (id == 0) return;
            if (views.TryGetValue(id, out var old) && !ReferenceEquals(old, view) && old != null)
                Debug.LogError("PhotonView ID duplicate found: " + id + ". New: " + view + " old: " + old + ". Maybe one wasn't destroyed on scene load?!");
            views[id] = view;
        }

        internal static void UnregisterView(PhotonView view)
        {
            if (views.TryGetValue(view.ViewID, out var v) && ReferenceEquals(v, view)) views.Remove(view.ViewID);
        }

        internal static PhotonView FindView(int viewID) => views.TryGetValue(viewID, out var v) && v != null ? v : null;

        // ---- RPCs: run on this client's copy of the view when the target includes it ----
        internal static void SendRpc(PhotonView view, string methodName, RpcTarget target, object[] parameters)
        {
            if (string.IsNullOrEmpty(methodName)) { Debug.LogError("RPC method name cannot be null or empty."); return; }
            if (!IsConnected) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return; }
            if (room == null) { Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all."); return; }
            var args = parameters ?? new object[0];
            // Others and OthersBuffered have no case, so such RPCs run nowhere, there being no
            // other client.
            switch (target)
            {
                case RpcTarget.All:
                case RpcTarget.AllBuffered:
                    ExecuteRpc(view, methodName, args);
                    break;
                case RpcTarget.MasterClient:
                    if (IsMasterClient) ExecuteRpc(view, methodName, args);
                    break;
                case RpcTarget.AllViaServer:
                case RpcTarget.AllBufferedViaServer:
                    Soon(() => { if (view != null) ExecuteRpc(view, methodName, args); });
                    break;
            }
        }

        static void ExecuteRpc(PhotonView view, string methodName, object[] args)
        {
            var info = new PhotonMessageInfo(localPlayer, view);
            int received = 0;
            bool nameFound = false;
            foreach (var mb in view.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                foreach (var m in RpcMethods(mb.GetType()))
                {
                    if (m.Name != methodName) continue;
                    nameFound = true;
                    if (!TryArguments(m, args, info, out var call)) continue;
                    received++;
                    object result;
                    try { result = m.Invoke(mb, call); }
                    catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); throw; }
                    if (result is IEnumerator routine) mb.StartCoroutine(routine);
                    break;
                }
            }
            if (received > 0) return;
            if (nameFound)
                Debug.LogError("PhotonView with ID " + view.ViewID + " has no RPC method \"" + methodName + "\" that takes " + args.Length + " argument(s): "
                    + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
            else
                Debug.LogError("RPC method '" + methodName + "' not found on object with PhotonView " + view.ViewID + ". Implement as non-static. Apply [PunRPC]. Components on children are not found.");
        }

        static MethodInfo[] RpcMethods(Type type)
        {
            if (rpcMethods.TryGetValue(type, out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => Attribute.IsDefined(m, typeof(PunRPC), true)));
            return rpcMethods[type] = list.ToArray();
        }

        static bool TryArguments(MethodInfo m, object[] args, PhotonMessageInfo info, out object[] call)
        {
            call = null;
            var ps = m.GetParameters();
            int n = args.Length;
            bool withInfo = ps.Length == n + 1 && ps[n].ParameterType == typeof(PhotonMessageInfo);
            if (ps.Length != n && !withInfo) return false;
            var values = new object[ps.Length];
            for (int i = 0; i < n; i++)
            {
                var type = ps[i].ParameterType;
                var arg = args[i] is Enum e ? Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType())) : args[i];
                if (arg is null) values[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
                else if (type.IsInstanceOfType(arg)) values[i] = arg;
                else if (type.IsEnum && Enum.GetUnderlyingType(type) == arg.GetType()) values[i] = Enum.ToObject(type, arg);
                else return false;
            }
            if (withInfo) values[n] = info;
            call = values;
            return true;
        }
    }
}
