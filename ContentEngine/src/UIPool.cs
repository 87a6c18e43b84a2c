using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads resources into the object pool on startup based upon a specified loading list.
/// This loading list is defined at the beginning of each level.
/// If additional UI's are required, they will be instantiated on the fly.
/// Once an object in the pool is finished being used, it is recycled into the pool for future use.
/// </summary>
public class UIPool : MonoBehaviour {

    /// <summary>
    /// Maps each ui id to its idle, deactivated instances.
    /// </summary>
    public Dictionary<string, List<GameObject>> pool;

    // Needed for many loading calls.
    private string appID;

    /// <summary>
    /// Preloading runs synchronously; the enumerator yields nothing and only lets callers start
    /// this as a coroutine.
    /// </summary>
    public IEnumerator Init(string appID, Dictionary<string, int> prefabsToPool)
    {
        this.appID = appID;
        pool = new Dictionary<string, List<GameObject>>();

        // Handle preload.
        if (prefabsToPool != null)
        {
            foreach(KeyValuePair<string, int> ui in prefabsToPool)
            {
                for(int i = 0; i < ui.Value; i++)
                {
                    // Should be loaded and in pool.
                    Load(ui.Key, true);
                }
            }
        }

        yield break;
    }

    // We want to get an object if one exists in the pool, otherwise we load.
    public GameObject Get(string uiID, out bool freshlyCreated)
    {
        freshlyCreated = false;
        // Reuses the oldest pooled instance first. Pooled objects are already inactive and
        // parented under the pool.
        if (pool.ContainsKey(uiID) && pool[uiID].Count > 0)
        {
            GameObject uiObject = pool[uiID][0];
            pool[uiID].RemoveAt(0);
            freshlyCreated = false;
            return uiObject;
        }
        else
        {
            // A freshly created object is not parented under the pool; the caller must place it.
            GameObject uiObject = Load(uiID);
            if (uiObject != null)
            {
                // Just load deactivate it for now - we want to handle this later.
                uiObject.SetActive(false);
                freshlyCreated = true;
            }
            return uiObject;
        }
    }

    // We want to recycle an object into the pool for future usages.
    public void Put(string uiID, GameObject ui)
    {
        if (!pool.ContainsKey(uiID))
        {
            pool[uiID] = new List<GameObject>();
        }
        // The containment check keeps a double Put from adding the same instance twice.
        if (!pool[uiID].Contains(ui))
        {
            // Deacctivate this game object and reset its parent.
            ui.SetActive(false);
            // false keeps local values, so the layout doesn't shift when the object is reparented.
            ui.transform.SetParent(transform, false);
            pool[uiID].Add(ui);
        }
    }

    // We want to load an object from the resource manager and add it to the pool if preferred.
    private GameObject Load(string uiID, bool putInPool = false)
    {
        // Resources are looked up as "appID/uiID", so Init must run before any Get.
        GameObject resourcePrefab = (GameObject)Resources.Load(appID + "/" + uiID, typeof(GameObject));
        if(resourcePrefab != null)
        {
            GameObject uiObject = Instantiate(resourcePrefab);
            if(uiObject != null)
            {
                uiObject.SetActive(false);
                if(putInPool)
                {
                    Put(uiID, uiObject);
                }
                return uiObject;
            }
        }
        // Logs the id that failed to load or instantiate, then returns null.
        Debug.LogWarning(uiID);
        return null;
    }

    // Type overload for the Get method.
    public T Get<T>(string uiID, out bool freshlyCreated) where T : MonoBehaviour
    {
        GameObject uiObject = Get(uiID, out freshlyCreated);
        if(uiObject != null)
        {
            T toRet = uiObject.GetComponent<T>();
            // An instance without the requested component goes back to the pool and the caller
            // gets null.
            if(toRet == null)
            {
                // Anamolous item.
                Put(uiID, uiObject);
                return null;
            }
            return toRet;
        }
        return null;
    }

    // Type overload for the put method.
    public void Put<T>(string uiID, T ui) where T : MonoBehaviour
    {
        Put(uiID, ui.gameObject);
    }

    // Type overload for the load method
    private T Load<T>(string uiID, bool putInPool = false) where T : MonoBehaviour
    {
        GameObject uiObject = Load(uiID, putInPool);
        return uiObject.GetComponent<T>();
    }
}
