using ArtificialIntelligence.Events;
using Photon.Pun;
using Ragdoll.HealthSystem;
using Ragdoll.Targets;
using Ragdoll.Upgrades;
using UnityEngine;

namespace Ragdoll.Boosts
{
    // A shield lying in the level, on the shield's own object: the fighter whose body touches it wears it
    // (Health.SetShield) until its time ends, when the shield is put away again.
    internal class ShieldBoost : MonoBehaviour
    {
        [SerializeField] private ShieldType type;

        [SerializeField] private BoostData bdata;

        [SerializeField] private Shield shield;

        private bool taken = false;

        private void OnValidate()
        {
            shield = GetComponent<Shield>();
        }

        private void OnEnable()
        {
            taken = false;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Once worn, the shield still touches the ground and bodies: it is no pickup then.
            if (taken)
                return;

            if (GlobalController.instance.gameSettings.layerMask.walkableLayer.value == (GlobalController.instance.gameSettings.layerMask.walkableLayer | (1 << other.gameObject.layer)))
                EventManager.OnSpawnShield(shield);

            if (GlobalController.instance.gameSettings.layerMask.bodyLayerMask.value == (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | (1 << other.gameObject.layer)))
            {
                Health target = other.GetComponentInParent<Health>();

                if (target != null)
                    EnterToTrigger(target);
            }
        }

        private void EnterToTrigger(Health target)
        {
            taken = true;

            bool isLocal = PhotonNetwork.IsConnected ? target.photonView.IsMine : target.current.type == TargetType.Player;

            // The shields read their layers from the parent, so it is the taker before SetShield.
            transform.SetParent(target.transform);
            transform.localPosition = Vector3.zero;

            target.SetShield(bdata, UpgradesData.Instance.GetUpgradeData(type, isLocal), gameObject, type);

            EventManager.OnRaisedShield(shield, target.current);

            if (isLocal)
                PlayFabStats.instance?.IncrementLocalStat(StatName.takeBonus, 1);
        }
    }
}
