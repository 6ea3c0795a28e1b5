/*
 * Keeps two players from holding the same gun. After the "allTargets" message it records the first
 * two GunPosition objects found. Then, each frame on the master client, if both hold the same gun
 * rigidbody object, it sends DropGunOnPunch with true to all clients for both.
 */
using Photon.Pun;
using UnityEngine;

public class TwoPlayerGunFix : MonoBehaviour
{
    internal GunPosition p1Gun;
    internal GunPosition p2Gun;

    void Update()
    {
        if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
        {
            if (p1Gun != null && p2Gun != null)
            {
                if (p1Gun.gunRB != null && p2Gun.gunRB != null)
                {
                    if (p1Gun.gunRB.gameObject == p2Gun.gunRB.gameObject)
                    {
                        p1Gun.photonView.RPC("DropGunOnPunch", RpcTarget.All, true);
                        p2Gun.photonView.RPC("DropGunOnPunch", RpcTarget.All, true);
                    }
                }
            }
        }
    }

    private void SetGuns()
    {
        GunPosition[] tempGuns = FindObjectsOfType<GunPosition>();
        // Order follows FindObjectsOfType; with fewer than two results a missing slot keeps its
        // earlier value, and Update's null checks skip the comparison.
        for (int i = 0; i < tempGuns.Length; i++)
        {
            if(i == 0)
                p1Gun = tempGuns[i];
            else if(i == 1)
                p2Gun = tempGuns[i];
        }
    }

    private void OnEnable()
    {
        Messenger.AddListener("allTargets", SetGuns);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("allTargets", SetGuns);
    }
}
