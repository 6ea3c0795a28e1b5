/*
 * Spawns weapons on a timer, choosing each one by weighted chance and placing it at the spawner or
 * at a random x within its box. Update waits until start is set, either in Start when
 * waitForMessage is false or by the "startSpawn" message, and "slideMiddle" clears it. The first
 * drop comes after startDelay and later ones every dropDeltaTime. Online only the master client
 * draws the number and spot and sends them to all clients through the SelectGun RPC; offline the
 * same call runs locally.
 */
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using Lobby;
using PlayFab.ClientModels;
using Managers;
public class GunSpawner : MonoBehaviour
{
    public enum SpawnType
    {
        Point,
        Bound
    }
    public SpawnType type;
    public Color boundColor;
    /// <summary>
    /// Only x is used for placement; a zero box makes SpawnPoint switch type to Point for good, and
    /// y only sizes the gizmo.
    /// </summary>
    [SerializeField] internal Vector2 boundingBox = Vector2.zero;
    public float startDelay = 3;
    public bool waitForMessage = true;
    public DropItem[] items;
    public float dropDeltaTime;
    public ParticleSystem spawnEffect;
    public float effectSpawnDelay;
    private float time;
    /// <summary>
    /// Sum of all dropChance values, computed once in Start.
    /// </summary>
    private int fullChance;
    private bool firstSpawn;
    private int randomInt;
    private bool start;
    private Photon.Pun.PhotonView photonView;
    private bool isBotLevel;
    private void Start()
    {
        photonView = Photon.Pun.PhotonView.Get(this);
        for (int i = 0; i < items.Length; i++)
        {
            fullChance += items[i].dropChance;
        }
        if(!waitForMessage)
        {
            start = true;
        }
        if (FindObjectOfType<ArtificialIntelligence.BotDatabase.Database>() != null)
        {
            isBotLevel = true;
        }
    }
    private void Update()
    {
        if (!start)
        {
            return;
        }
        time += Time.deltaTime;
        // The timer resets after each drop, so with startDelay 3 and dropDeltaTime 10 drops come
        // at 3, 13 and 23 seconds after start.
        if(time >= startDelay&&!firstSpawn)
        {
            GetRandomInt();
            if (Photon.Pun.PhotonNetwork.IsConnected && Photon.Pun.PhotonNetwork.IsMasterClient)
                photonView.RPC("SelectGun", Photon.Pun.RpcTarget.All, randomInt, SpawnPoint());
            else if (!Photon.Pun.PhotonNetwork.IsConnected)
                SelectGun(randomInt, SpawnPoint());
            firstSpawn = true;
            time = 0;
        }
        if (time >= dropDeltaTime && firstSpawn)
        {
            GetRandomInt();
            if (Photon.Pun.PhotonNetwork.IsConnected && Photon.Pun.PhotonNetwork.IsMasterClient)
                photonView.RPC("SelectGun", Photon.Pun.RpcTarget.All, randomInt, SpawnPoint());
            else if (!Photon.Pun.PhotonNetwork.IsConnected)
                SelectGun(randomInt, SpawnPoint());
            time = 0;
        }
    }
    private void GetRandomInt()
    {
        // The int range excludes its top, so the values are 0 to fullChance - 1. Example: chances 3
        // and 1 give 0..3. Item 0 takes 0..2 and item 1 takes 3.
        randomInt = Random.Range(0, fullChance);
    }
    // place is picked by the sender, so every client drops the gun at the same spot.
    [Photon.Pun.PunRPC]
    private void SelectGun(int rand, Vector2 place)
    {
        int bot = 0;
        int top;
        // Walks cumulative ranges from bot up to, but not including, top. Example: chances 2, 5
        // and 3 give 0..1, 2..6 and 7..10, so rand 4 picks item 1.
        for (int i = 0; i < items.Length; i++)
        {
            top = bot + items[i].dropChance;
            if(i == items.Length -1)
            {
                // Widens the last slot to cover rand == fullChance, which the draw no longer gives.
                top++;
            }
            if(rand>=bot&&rand<top)
            {
                // The effect plays at the spot first, and the gun follows after effectSpawnDelay.
                if(spawnEffect != null)
                {
                    spawnEffect.gameObject.transform.position = place;
                    spawnEffect.Play();
                }
                StartCoroutine(SpawnGun(items[i].gun, place));
                break;
            }
            bot = top;
        }
    }
    private Vector2 SpawnPoint()
    {
        Vector2 pos = transform.position;
        if (type == SpawnType.Bound)
        {
            if (boundingBox != Vector2.zero)
            {
                // Example: x 5 with a box width of 4 gives a random x from 3 to 7 at the spawner's
                // own y.
                float minX = transform.position.x - boundingBox.x / 2;
                float maxX = transform.position.x + boundingBox.x / 2;
                pos = new Vector2(Random.Range(minX, maxX), transform.position.y);
            }
            else
            {
                type = SpawnType.Point;
            }
        }
        return pos;
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = boundColor;
        Gizmos.DrawWireCube(transform.position, new Vector3(boundingBox.x, boundingBox.y, 1));
    }
    private IEnumerator SpawnGun(GameObject gunObj, Vector2 position)
    {
        yield return new WaitForSeconds(effectSpawnDelay);
        // If the pool returns null, nothing spawns for this drop.
        GameObject gun = ObjectPooler.instance.GetPooledObject(gunObj, position, Quaternion.identity);
        if (gun == null)
        {
            yield break;
        }
        else
        {
            gun.SetActive(true);
        }
    }
    private void StartSpawn()
    {
        start = true;
    }

    private void OnSlideMiddle()
    {
        start = false;
    }
    private void OnEnable()
    {
        // Paired with the removals in OnDisable so a disabled spawner ignores the messages.
        Messenger.AddListener("startSpawn", StartSpawn);
        Messenger.AddListener("slideMiddle", OnSlideMiddle);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener("startSpawn", StartSpawn);
        Messenger.RemoveListener("slideMiddle", OnSlideMiddle);
    }
}
