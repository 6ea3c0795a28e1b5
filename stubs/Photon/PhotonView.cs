// Stand-in for Photon PUN's PhotonView: a network identity; RPCs run locally for targets that include this client.
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        int viewIdField;
        int ownerActorNr;
        internal int spawnSerial;

        public List<Component> ObservedComponents = new List<Component>();
        public ViewSynchronization Synchronization = ViewSynchronization.UnreliableOnChange;

        public int ViewID
        {
            get => viewIdField;
            set
            {
                PhotonNetwork.UnregisterView(this);
                viewIdField = value;
                PhotonNetwork.RegisterView(this);
            }
        }

        public int OwnerActorNr => ownerActorNr;
        public Player Owner => PhotonNetwork.PlayerOf(ownerActorNr);
        public bool IsMine => !PhotonNetwork.InRoom || ownerActorNr == PhotonNetwork.LocalPlayer.ActorNumber || (ownerActorNr == 0 && PhotonNetwork.IsMasterClient);

        internal void SetOwner(int actorNr) => ownerActorNr = actorNr;

        public static PhotonView Get(Component component) => Get(component.gameObject);
        public static PhotonView Get(GameObject gameObj)
        {
            for (var t = gameObj.transform; !(t is null); t = t.parent)
            {
                var view = t.GetComponent<PhotonView>();
                if (view != null) return view;
            }
            return null;
        }
        public static PhotonView Find(int viewID) => PhotonNetwork.FindView(viewID);

        public void RPC(string methodName, RpcTarget target, params object[] parameters) => PhotonNetwork.SendRpc(this, methodName, target, parameters);

        void Awake() => PhotonNetwork.ViewAwake(this);
        void OnDestroy() => PhotonNetwork.UnregisterView(this);

        public override string ToString() => "View " + viewIdField + " on " + name + (ownerActorNr == 0 ? " (scene)" : " (owner " + ownerActorNr + ")");
    }
}
