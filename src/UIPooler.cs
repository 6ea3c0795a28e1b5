/*
 * Instantiates UI prefabs under their assigned parents. Ticking GenerateSet in the inspector makes
 * OnValidate create pooledAmount copies of each item and then clear the flag, and CreateNewObject
 * makes one more copy of a registered prefab on request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class UIPoolItem
{
    public GameObject pooledObject;
    public Transform parent;
    /// <summary>
    /// Zero or a negative amount creates no copies in CreateObjects.
    /// </summary>
    public int pooledAmount = 5;
}

public class UIPooler : MonoBehaviour
{
    public List<UIPoolItem> itemsToPool;
    public bool GenerateSet;
    StringBuilder sb = new StringBuilder();

    private void OnValidate()
    {
        if (GenerateSet)
        {
            CreateObjects();
        }
        GenerateSet = false;
    }

    private void Start()
    {
    }

    void CreateObjects()
    {
        foreach (var poolItem in itemsToPool)
        {
            for (int i = 0; i < poolItem.pooledAmount; i++)
            {
                if (poolItem.pooledObject != null)
                {
                    Instantiate(poolItem.pooledObject, poolItem.parent);
                }
            }
        }
    }

    public GameObject CreateNewObject(GameObject go)
    {
        // Matches by reference to the registered prefab and the first matching entry wins; an
        // unregistered prefab logs an error and returns null.
        for (int i = 0; i < itemsToPool.Count; i++)
        {
            //Check if it exists
            if (itemsToPool[i].pooledObject != null && itemsToPool[i].pooledObject == go)
                return Instantiate(itemsToPool[i].pooledObject, itemsToPool[i].parent);
        }
        Debug.LogError("No " + go.name + " object in pool. Returning null");
        return null;
    }
}
