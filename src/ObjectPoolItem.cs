/*
 * Inspector settings for one prefab the ObjectPooler prefills and can grow.
 */
using UnityEngine;

[System.Serializable]
public class ObjectPoolItem
{
  public int pooledAmount = 5;
  public bool willGrow = true;
  public GameObject pooledObject;
  public bool hasPhotonView;
  public bool isEffect;
}
