// Stand-in for Photon PUN's small types (RpcTarget, [PunRPC], serialization types, ServerSettings, PhotonRigidbody2DView).
using System;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class PhotonStream
    {
        readonly List<object> data;
        int readIndex;

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            data = incomingData == null ? new List<object>() : new List<object>(incomingData);
        }

        public bool IsWriting { get; }
        public void SendNext(object obj) { if (IsWriting) data.Add(obj); else Debug.LogError("Error: you cannot write/send to this stream as it's not writing!"); }
        public object ReceiveNext()
        {
            if (IsWriting) { Debug.LogError("Error: you cannot read this stream for data as it's writing!"); return null; }
            // Reading past the end gives null here; PUN's stream indexes its array without a
            // check, so reading past the end there throws.
            return readIndex < data.Count ? data[readIndex++] : null;
        }
    }

    public struct PhotonMessageInfo
    {
        public readonly Player Sender;
        public readonly PhotonView photonView;

        public PhotonMessageInfo(Player player, PhotonView view) { Sender = player; photonView = view; }
    }

    public class ServerSettings : ScriptableObject
    {
        public AppSettings AppSettings = new AppSettings();
    }

    /// <summary>
    /// An empty component in this stub, unlike PUN, where PhotonRigidbody2DView syncs the body's
    /// velocity and angular velocity through OnPhotonSerializeView.
    /// </summary>
    public class PhotonRigidbody2DView : MonoBehaviour { }
}
