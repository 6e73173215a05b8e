/*
 * Recycles instances of one MonoBehaviour type: destroy deactivates an object and parks it under
 * SystemHolder's free list object, and instantiate reactivates the most recently parked one before
 * it will clone the prefab.
 */
using System.Collections.Generic;
using UnityEngine;


public class GameObjectPool<T> where T : MonoBehaviour
{
    private List<T> freeList = new List<T>();

    public T instantiate(T prefab, Transform parent = null)
    {
        T ret = default(T);
        if (freeList.Count > 0)
        {
            ret = freeList[freeList.Count - 1];
            freeList.RemoveAt(freeList.Count - 1);
            ret.gameObject.SetActive(true);
        }
        else
        {
            ret = GameObject.Instantiate<T>(prefab);
        }
        
        // A null parent moves the object to the scene root.
        ret.transform.SetParent(parent);
        return ret;
    }

    public void destroy(T obj)
    {
        obj.gameObject.SetActive(false);
        freeList.Add(obj);
        obj.transform.parent = SystemHolder.instance.freeListObject.transform;
    }
}
