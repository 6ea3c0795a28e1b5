/*
 * Keeps inactive copies of prefabs so callers can reuse one instead of instantiating. Awake
 * publishes the static instance, and Start records which prefabs use Photon before prefilling the
 * bullet and plain pools. While connected, Photon prefabs skip prefill and are served from a
 * network pool grown with PhotonNetwork.InstantiateSceneObject. A local request takes the first
 * inactive copy named after the prefab plus (Clone), Unity's name for instantiated copies. If none
 * is idle, one copy is added when the entry allows growth. Local copies come back inactive, so the
 * caller activates them.
 */
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
  // Components
  [SerializeField] internal Transform pooledObjectParent;

  // Static vars
  public static ObjectPooler instance;

  // Collections
  private List<GameObject> pooledObjects = new List<GameObject>();
  [SerializeField] private List<BulletsPoolItem> BulletsToPool = new List<BulletsPoolItem>();
  public List<ObjectPoolItem> itemsToPool;
  /// <summary>
  /// Copies from both prefill and growth; several bullet prefabs share this list and are told apart
  /// by name.
  /// </summary>
  private List<CollisionEffectsController> bullets = new List<CollisionEffectsController>();
  /// <summary>
  /// Holds prefab assets, not instances, so CheckHasPhoton matches only when a caller passes the
  /// prefab itself.
  /// </summary>
  private List<GameObject> hasPhoton = new List<GameObject>();
  /// <summary>
  /// Photon-created instances, filled on demand by FromNetworkPool and never shrunk.
  /// </summary>
  private List<GameObject> networkPool = new List<GameObject>();

  // String building stuff
  private StringBuilder sb = new StringBuilder();

  [SerializeField] internal Transform BulletParent;
  /// <summary>
  /// Number of enabled effect copies, raised and lowered by the OnDisablePoolerMessage added to
  /// effect items.
  /// </summary>
  private int activeEffects = 0;

  public bool generatePoolReport;

  private void Awake()
  {
    instance = this;
  }

  private void Start()
  {
    SetHasPhoton();
    // Pool Section
    CreateObjects();
    CreateBullets();
  }

  // Method called to check if the item has photon.
  private void SetHasPhoton()
  {
    foreach (BulletsPoolItem bullet in BulletsToPool)
      if (bullet.hasPhotonView)
        hasPhoton.Add(bullet.pooledBullet.gameObject);

    foreach (ObjectPoolItem item in itemsToPool)
      if (item.hasPhotonView)
        hasPhoton.Add(item.pooledObject);
  }

  #region Bullet pool
  private void CreateBullets()
  {
    foreach (var item in BulletsToPool)
    {
      // pooledAmount copies per entry; an entry with no prefab adds none.
      for (int i = 0; i < item.pooledAmount; i++)
      {
        if (item.pooledBullet == null) continue;
        // Photon items come from the network pool while connected.
        if (item.hasPhotonView && PhotonNetwork.IsConnected) continue;

        CollisionEffectsController bull = Instantiate(item.pooledBullet, BulletParent);
        bull.gameObject.SetActive(false);
        bullets.Add(bull);
      }
    }
  }

  /// <summary>
  /// The bool is true only for a bullet from the network pool. The local path sets position and
  /// rotation here, the network path inside FromNetworkPool.
  /// </summary>
  internal (CollisionEffectsController, bool) GetPooledBullet(CollisionEffectsController bd, Vector3 pos = new Vector3(), Quaternion rot = new Quaternion())
  {
    if (PhotonNetwork.IsConnected && CheckHasPhoton(bd.gameObject))
    {
      GameObject go = FromNetworkPool(bd.gameObject, pos, rot);
      if (go != null)
        return (go.GetComponent<CollisionEffectsController>(), true);
      return (null, false);
    }
    else
    {
      CollisionEffectsController bull = BulletFromPool(bd);
      if (bull != null)
      {
        bull.transform.position = pos;
        bull.transform.rotation = rot;
        return (bull, false);
      }
      else
      {
        // Grown only when no idle copy exists and the entry's willGrow is set.
        bull = ExpandBulletPool(bd);
        if (bull != null)
        {
          bull.transform.position = pos;
          bull.transform.rotation = rot;
          return (bull, false);
        }
      }      
    }
    // Reached only on the local path, when no idle copy exists and the pool may not grow.
    MonoDebug.LogError("No " + bd.name + " object in pool. Returning null");
    return (null, false);
  }

  private CollisionEffectsController ExpandBulletPool(CollisionEffectsController bd)
  {
    // The entry is found by comparing its prefab name with bd's name, so bd must be the prefab; a
    // clone's name carries (Clone) and never matches.
    for (int i = 0; i < BulletsToPool.Count; i++)
      if (BulletsToPool[i].pooledBullet != null && BulletsToPool[i].pooledBullet.name == bd.gameObject.name && BulletsToPool[i].willGrow)
      {
        CreateNewBulletToExpand(i);
        return BulletFromPool(bd);
      }
    return null;
  }

  /// <summary>
  /// Example: for prefab Bullet it returns the first inactive Bullet(Clone). That copy is detached
  /// to the scene root but left inactive.
  /// </summary>
  private CollisionEffectsController BulletFromPool(CollisionEffectsController bd)
  {
    for (int i = 0; i < bullets.Count; i++)
      if (!bullets[i].gameObject.activeInHierarchy && bullets[i].name == BuildString(bd.gameObject))
      {
        if (bullets[i].transform.parent != null)
          bullets[i].transform.SetParent(null);
        return bullets[i];        
      }
    return null;
  }

  private void CreateNewBulletToExpand(int i)
  {

    CollisionEffectsController bull = Instantiate(BulletsToPool[i].pooledBullet, BulletParent);
    bull.gameObject.SetActive(false);
    bullets.Add(bull);
  }

  public bool IsInPool(CollisionEffectsController bd)
  {
    if (bullets.Contains(bd)) return true;
    return false;
  }
  #endregion
  #region Normal Pool
  public void CreateObjects()
  {
    foreach (ObjectPoolItem item in itemsToPool)
    {
      for (int i = 0; i < item.pooledAmount; i++)
      {
        if (item.pooledObject == null) continue;
        // As with bullets, Photon items still get local copies here if not connected when Start
        // runs.
        if (item.hasPhotonView && PhotonNetwork.IsConnected) continue;
        
        GameObject obj = Instantiate(item.pooledObject, pooledObjectParent);
        obj.SetActive(false);
        pooledObjects.Add(obj);
        // Added after deactivation, so the counter's OnEnable does not fire at creation and
        // activeEffects starts from zero.
        if (item.isEffect)
          obj.AddComponent<OnDisablePoolerMessage>();
      }
    }
  }

  /// <summary>
  /// On the local path an exception is logged with the prefab name and rethrown. A missing entry,
  /// or an empty pool that may not grow, gives null.
  /// </summary>
  public GameObject GetPooledObject(GameObject go, Vector3 pos = new Vector3(), Quaternion rot = new Quaternion())
  {
    // Photon prefabs bypass the local pool while connected, and the result, which may be null, is
    // returned outside the try block.
    if (PhotonNetwork.IsConnected && CheckHasPhoton(go))
    {
      return FromNetworkPool(go, pos, rot);
    }
    else
    {
      GameObject obj;
      try
      {
        obj = GetPooledObject(go.name);
      }
      catch (Exception e)
      {
        Debug.LogError(go.name);
        Console.WriteLine(e);
        throw;
      }
      if (obj == null)
        return null;
      
      obj.transform.position = pos;
      obj.transform.rotation = rot;
      return obj;      
    }


  }
  /// <summary>
  /// Destroyed entries compare equal to null in Unity and are skipped. A new network object is
  /// created by prefab name at pos and rot, then added to networkPool and returned.
  /// </summary>
  private GameObject FromNetworkPool(GameObject go, Vector3 pos = new Vector3(), Quaternion rot = new Quaternion())
  {
    for (int i = 0; i < networkPool.Count; i++)
      if (networkPool[i] != null && !networkPool[i].activeInHierarchy && networkPool[i].name == BuildString(go))
      {
        networkPool[i].transform.position = pos;
        networkPool[i].transform.rotation = rot;
        return networkPool[i];
      }

    GameObject newItem = PhotonNetwork.InstantiateSceneObject(go.name, pos, rot);
    if (newItem != null)
      networkPool.Add(newItem);
    return newItem;
  }
  /// <summary>
  /// Takes a prefab name without (Clone). An idle copy is returned first, otherwise the pool is
  /// grown, otherwise null.
  /// </summary>
  public GameObject GetPooledObject(string goName)
  {
    if (ObjectFromPool(goName) != null)
      return ObjectFromPool(goName);
    if (ExpandPool(goName) != null)
      return ExpandPool(goName);
    MonoDebug.LogError("No " + goName + " object in pool. Returning null");
    return null;
  }

  private GameObject ExpandPool(GameObject go)
  {
    return ExpandPool(go.name);
  }
  private GameObject ExpandPool(string goName)
  {
    for (int i = 0; i < itemsToPool.Count; i++)
      if (itemsToPool[i].pooledObject != null && (itemsToPool[i].pooledObject).name == goName && itemsToPool[i].willGrow)
      {
        CreateNewObjectToExpand(i);
        return ObjectFromPool(goName);
      }
    return null;
  }

  private void CreateNewObjectToExpand(int i)
  {
    GameObject obj = Instantiate(itemsToPool[i].pooledObject, pooledObjectParent);
    obj.SetActive(false);
    pooledObjects.Add(obj);
    if (itemsToPool[i].isEffect)
      obj.AddComponent<OnDisablePoolerMessage>();
  }

  private GameObject ObjectFromPool(GameObject go) => ObjectFromPool(go.name);
  private GameObject ObjectFromPool(string goName)
  {
    for (int i = 0; i < pooledObjects.Count; i++)
    {
      if (!pooledObjects[i].activeInHierarchy && pooledObjects[i].name == BuildString(goName))
      {
        if (pooledObjects[i].transform.parent != null)
          pooledObjects[i].transform.SetParent(null);
        // A copy whose parent was inactive counts as idle even with activeSelf true. Once detached
        // it would become active, so it is switched off to stay idle until the caller enables it.
        if (pooledObjects[i].activeSelf)
          pooledObjects[i].SetActive(false);
        return pooledObjects[i];
      }
    }
    return null;
  }

  #endregion
  #region Helper
  // the convension not all items has (clone) in the name. in itemToPool the name wont be (clone), so we have two methods that do the same but one appends a string to do it.
  private string BuildString(GameObject go)
  {
    // Clears the shared builder before each build; ToString returns a new string, so earlier
    // results are unaffected.
    sb.Length = 0;
    sb.Append(go.name);
    sb.Append("(Clone)");

    return sb.ToString();
  }
  private string BuildString(string goName)
  {
    sb.Length = 0;
    sb.Append(goName);
    sb.Append("(Clone)");

    return sb.ToString();
  }

  public bool IsInPool(GameObject go)
  {
    if (pooledObjects.Contains(go)) return true;
    return false;
  }
  #endregion

  #region Screenshot
  // if thre are 25 and 30 effects active, take a screenshot
  public void EnableEffect()
  {
    // Thresholds are matched with ==, so a screenshot fires when the count rises onto one. With
    // 25, going from 24 to 25 triggers it, and dropping below and climbing back triggers it again.
    activeEffects++;
    if (activeEffects == GlobalController.instance.gameSettings.effectsForScreenshot1)
      GlobalController.instance.screenshot.Take25Effects();
    if (activeEffects == GlobalController.instance.gameSettings.effectsForScreenshot2)
      GlobalController.instance.screenshot.Take30Effects();
  }

  public void DisableEffect()
  {
    activeEffects--;
  }
  #endregion


  private bool CheckHasPhoton(GameObject go)
  {
    // Reference comparison against the prefab list built in SetHasPhoton.
    return hasPhoton.Contains(go);
  }

  #region attach table
  private void GenerateReport(bool b)
  {
  }
  #endregion
  #region Global methods
  private void OnEnable()
  {
    Messenger<bool>.AddListener("winPanel", GenerateReport);
    Messenger<bool>.AddListener("losePanel", GenerateReport);
  }

  private void OnDisable()
  {
    // Mirrors the registrations in OnEnable, so a disabled pooler gets no win or lose messages.
    Messenger<bool>.RemoveListener("winPanel", GenerateReport);
    Messenger<bool>.RemoveListener("losePanel", GenerateReport);
  }
  #endregion
}
