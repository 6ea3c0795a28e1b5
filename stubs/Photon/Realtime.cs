// Stand-in for Photon Realtime's client types (Player, Room, options, callback interfaces): loopback, this client only.
using System.Collections.Generic;

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; internal set; } = -1;
        public string NickName { get; set; } = "";
        public bool IsLocal { get; internal set; }
        public override string ToString() => "#" + ActorNumber.ToString("00") + " '" + NickName + "'";
    }

    public class Room
    {
        internal readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        internal int masterClientId;

        internal Room(string name, RoomOptions options)
        {
            Name = name;
            if (options != null) { MaxPlayers = options.MaxPlayers; IsOpen = options.IsOpen; IsVisible = options.IsVisible; }
        }

        public string Name { get; }
        /// <summary>
        /// Setting MaxPlayers, IsOpen or IsVisible here only changes this object; in Photon
        /// Realtime these Room setters also send the new value to the server.
        /// </summary>
        public byte MaxPlayers { get; set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public int PlayerCount => players.Count;
        public Dictionary<int, Player> Players => players;
        public override string ToString() => "Room: '" + Name + "' " + (IsVisible ? "visible" : "hidden") + "," + (IsOpen ? "open" : "closed") + " " + MaxPlayers + "/" + PlayerCount + " players.";
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public bool IsOpen = true;
        public bool IsVisible = true;
    }

    public class AppSettings
    {
        public string AppVersion;
    }

    public enum DisconnectCause
    {
        None, ExceptionOnConnect, Exception, ServerTimeout, ClientTimeout, DisconnectByServerLogic,
        DisconnectByServerReasonUnknown, InvalidAuthentication, MaxCcuReached, InvalidRegion, DisconnectByClientLogic
    }

    public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

    public enum EventCaching : byte
    {
        DoNotCache = 0, MergeCache = 1, ReplaceCache = 2, RemoveCache = 3, AddToRoomCache = 4, AddToRoomCacheGlobal = 5,
        RemoveFromRoomCache = 6, RemoveFromRoomCacheForActorsLeft = 7
    }

    public class RaiseEventOptions
    {
        public EventCaching CachingOption;
        public ReceiverGroup Receivers;
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }

    public interface ILobbyCallbacks
    {
        void OnJoinedLobby();
        void OnLeftLobby();
    }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public interface IOnEventCallback
    {
        void OnEvent(ExitGames.Client.Photon.EventData photonEvent);
    }
}
