/*
 * Handles a health pickup that heals the first body-layer character to touch it by firstAidHp plus
 * the character's HitPointAid upgrade, then deactivates. Offline it heals directly. Online, only
 * the client that owns the touched Health sends an RPC, and every client then applies the heal and
 * hides the pickup. The taken flag stops repeat pickups until the object is enabled again.
 */
using ArtificialIntelligence;
using ArtificialIntelligence.Events;
using Photon.Pun;
using Ragdoll.HealthSystem;
using Ragdoll.Upgrades;
using UnityEngine;

namespace Ragdoll.Boosts
{
    public class FirstAid : MonoBehaviour
    {
        public BonusType type;

        [SerializeField] internal BoostData bdata;

        private PhotonView photonView;

        private bool taken = false;

        public bool dontTakeByBot = false;

        private void Awake()
        {
            photonView = GetComponent<PhotonView>();
        }

        void OnEnable()
        {
            // Reset on enable so that a pooled pickup can be collected again.
            taken = false;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {

            if(GlobalController.instance.gameSettings.layerMask.walkableLayer.value == (GlobalController.instance.gameSettings.layerMask.walkableLayer | (1 << other.gameObject.layer)))
                EventManager.OnSpawnFirstAid(this);

            // With dontTakeByBot set, only the exact bodyLayer counts; otherwise any layer in
            // bodyLayerMask does, using the same OR test as the other pickups.
            if ((dontTakeByBot?other.gameObject.layer == GlobalController.instance.gameSettings.layerMask.bodyLayer:GlobalController.instance.gameSettings.layerMask.bodyLayerMask.value == (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | (1 << other.gameObject.layer))))
            {
                Health target = other.GetComponentInParent<Health>();

                if (target != null && !taken)
                {
                    // Set before healing so that the other colliders of the same ragdoll, entering
                    // in the same step, are ignored.
                    taken = true;

                    if (PhotonNetwork.IsConnected)
                    {
                        if (target.photonView.IsMine)
                        {
                            photonView.RPC("SetHealthNetwork", RpcTarget.All, target.photonView.ViewID);
                        }
                    }
                    else
                    {
                        SetHealth(target);
                    }
                    // Raised on every client that sees the touch, whichever branch ran.
                    EventManager.OnRaisedFirstAid(this, target.current);

                }
            }
        }

        void SetHealth(Health health)
        {
            BonusUpgradeData upgradData = health.current.type == Targets.TargetType.Player ? UpgradesData.Instance.GetUpgradeData(type, true) :
                                          UpgradesData.Instance.GetUpgradeData(type, false);


            // For example, 25 base hp plus a HitPointAid of 10 adds 35.
            health.AddHealth(bdata.firstAidHp + upgradData.HitPointAid);
            gameObject.SetActive(false);
        }

        [PunRPC]
        void SetHealthNetwork(int id)
        {
            var health = PhotonView.Find(id).GetComponent<Health>();

            // Picks player or bot upgrade data by whether the view id is local, instead of by
            // target type as SetHealth does.
            var upgradData = UpgradesData.Instance.GetUpgradeData(type, GlobalController.instance.IsLocal(id));
            health.AddHealth(bdata.firstAidHp + upgradData.HitPointAid);
            gameObject.SetActive(false);
        }
    }
}
