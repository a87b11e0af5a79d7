/*
 * Keeps inactive copies of one prefab for reuse. GetObject takes the most recently returned copy,
 * or makes a new one through the supplied delegate when none is left; ReturnObjectToPool switches
 * a copy off and stores it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooling
{
    public delegate GameObject InstantiateObject(GameObject gameObject);

    private event InstantiateObject instantiate;

    GameObject prefab;
    List<GameObject> objectPool = new List<GameObject>();

    public ObjectPooling(GameObject prefab, InstantiateObject instantiate)
    {
        this.prefab = prefab;
        this.instantiate = instantiate;
    }

    public GameObject GetObject()
    {
        GameObject result = null;
        if (objectPool.Count > 0)
        {
            result = objectPool[objectPool.Count - 1];
            objectPool.RemoveAt(objectPool.Count - 1);
        }
        // This also covers a pooled entry that Unity has destroyed since it was stored, because it
        // compares equal to null, so a fresh copy replaces it.
        if (result == null)
        {
            result = instantiate(prefab);
            result.name = prefab.name;
        }
        return result;
    }

    public void ReturnObjectToPool(GameObject poolObject)
    {
        // Copies come back inactive, and GetObject does not reactivate them, so callers must call
        // SetActive(true).
        poolObject.SetActive(false);
        objectPool.Add(poolObject);
    }
}
