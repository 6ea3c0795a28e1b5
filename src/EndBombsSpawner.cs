/*
 * Spawns pooled bombs at random points in a box around spawnStart and gives each a random sideways
 * impulse. Spawning starts after delay and then repeats every spawnDelay. Online, only the master
 * client rolls the random values and sends them to all clients by RPC, so each client spawns the
 * same bomb. Offline, the spawn runs directly. The next spawn is scheduled only when the pool
 * returns an object, so an empty pool ends the chain.
 */
using Photon.Pun;
using UnityEngine;

public class EndBombsSpawner : MonoBehaviour
{
	public float delay;

	public Vector2 spawnSize;

	public Vector2 spawnStart;

	public GameObject bombPrefab;

	public float spawnDelay;

	public float maxXForce;

	private PhotonView photonView;

	private float time;

	private void Start()
	{
		photonView = GetComponent<PhotonView>();
		Invoke("Spawn", delay);
	}

	private void OnDisable()
	{
		CancelInvoke();
	}

	private void Spawn()
	{
		float posX = spawnStart.x + Random.Range((0f - spawnSize.x) / 2f, spawnSize.x / 2f);
		float posY = spawnStart.y + Random.Range((0f - spawnSize.y) / 2f, spawnSize.y / 2f);
		float force = Random.Range(0f - maxXForce, maxXForce);
		// The integer overload of Random.Range excludes its upper bound, so rotZ is a whole number
		// of degrees from -359 to 358.
		float rotZ = Random.Range(-359, 359);
		if (PhotonNetwork.IsConnected)
		{
			if (PhotonNetwork.IsMasterClient)
			{
				photonView.RPC("SpawnObject", RpcTarget.All, posX, posY, rotZ, force);
			}
		}
		else
		{
			SpawnObject(posX, posY, rotZ, force);
		}
	}

	[PunRPC]
	private void SpawnObject(float posX, float posY, float rotZ, float force)
	{
		GameObject pooledObject = ObjectPooler.instance.GetPooledObject(bombPrefab, new Vector3(posX, posY, 0f) + base.transform.position, Quaternion.Euler(0f, 0f, rotZ));
		if (pooledObject != null)
		{
			pooledObject.SetActive(true);
			pooledObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(force, 0f), ForceMode2D.Impulse);
			// On non-master clients the scheduled Spawn does nothing, because only the master
			// sends the RPC.
			Invoke("Spawn", spawnDelay);
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube(spawnStart + (Vector2)base.transform.position, spawnSize);
	}
}
