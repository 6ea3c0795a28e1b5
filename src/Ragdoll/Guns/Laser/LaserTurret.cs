/*
 * Fires a laser after a rest delay. Only the offline game or the master client runs the timer, and
 * online the shot is sent by RPC to every client so that each one spawns the same laser. The shot
 * takes a pooled bullet, parents it to shootPoint and points it along shootPoint's up axis with
 * zero velocity. It then hands the timing, the force and a link back to this turret to the
 * LaserLine on that bullet, which draws the beam.
 */
using Photon.Pun;
using Ragdoll;
using System.Collections;
using UnityEngine;


namespace Ragdoll.Guns.Laser
{
    internal class LaserTurret : MonoBehaviour
    {
        [SerializeField] private float timeShooting;
        [SerializeField] private float timeRest;
        [SerializeField] private CollisionEffectsController bulletPrefab;
        [SerializeField] private float lineForce;
        [SerializeField] private Transform shootPoint;
        private LaserLine line;

        private PhotonView photonView;

        private void Start()
        {
            photonView = GetComponent<PhotonView>();
            // Start begins the first cycle as soon as the turret exists.
            Shoot();
        }

        internal void Shoot()
        {
            if (PhotonNetwork.IsConnected == false || (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient))
            {
                StartCoroutine(ShootIE());
            }
        }

        private IEnumerator ShootIE()
        {
            float i = 0;
            // Counts frame time until timeRest has passed, then waits one more frame before
            // firing.
            while (i < timeRest)
            {
                i += Time.deltaTime;
                yield return null;
            }
            yield return null;
            if (!PhotonNetwork.IsConnected)
            {
                ShootMethod();
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                photonView.RPC("ShootMethod", RpcTarget.All);
            }
                

        }

        [PunRPC]
        private void ShootMethod()
        {
            CollisionEffectsController laser = ObjectPooler.instance.GetPooledBullet(bulletPrefab).Item1;
            laser.transform.position = shootPoint.position;
            // Parenting keeps the laser attached to the shoot point if the turret moves.
            laser.transform.parent = shootPoint;
            laser.transform.right = (Vector2)shootPoint.up.normalized;
            laser.noTarget = true;
            laser.gameObject.SetActive(true);
            // Multiplying by 0 leaves the laser still; the beam comes from LaserLine rather than
            // from motion.
            laser.rb.velocity = (Vector2)shootPoint.up.normalized * 0;
            line = laser.GetComponent<LaserLine>();
            // The back-reference, duration and force have to be set before DrawLaser, which
            // receives the laser's own layer.
            line.turret = this;
            line.timeShooting = timeShooting;
            line.lineForce = lineForce;
            line.DrawLaser(laser.gameObject.layer);
        }
    }
}
