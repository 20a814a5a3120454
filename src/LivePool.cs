/*
 * Reuses GameObjects for Photon instead of creating and destroying them. Awake makes the component
 * the network's prefab pool and builds both dictionaries, so it must run before any networked
 * spawn. Instantiate hands out a parked object for the id if one exists. Otherwise it clones the
 * prefab, which is cached by name after its first load, and names the clone after the id. Destroy
 * parks an object in the list keyed by its name, so pooling depends on that name staying
 * unchanged.
 */
using UnityEngine;
using System.Collections.Generic;


public class LivePool : MonoBehaviour, IPunPrefabPool {

    public List<GameObject> prefabsList;

    public Dictionary<string, List<GameObject>> dictionaryPool;

    public Dictionary<string, GameObject> loadPrefabsDic;//优化：所有资源优化加载


    public static LivePool Instance;

    void Awake() {
        Instance = this;
        PhotonNetwork.PrefabPool = Instance;
        dictionaryPool = new Dictionary<string, List<GameObject>>();
        loadPrefabsDic = new Dictionary<string, GameObject>();

    }
    void Start() {

    }
    public GameObject GetPrefabs(string prefabName)
    {
        GameObject prefabsGameObject;
        if (!loadPrefabsDic.TryGetValue(prefabName, out prefabsGameObject)) //没有存在
        {

            if (prefabsGameObject == null)
            {
                prefabsGameObject = Resources.Load(prefabName) as GameObject;
                // A failed load is stored too, so later calls for that name return null without
                // trying Resources again.
                loadPrefabsDic.Add(prefabName, prefabsGameObject);
            }


        }
        return prefabsGameObject;
    }


    private void AddList(string name) {
        dictionaryPool.Add(name, new List<GameObject>());
    }


    private List<GameObject> GetList(string name) {

        List<GameObject> result;
        if (dictionaryPool.TryGetValue(name, out result)) {

            return result;
        }
        return null;
    }

    #region IPunPrefabPool 实现

    public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation) {
        GameObject go = null;
        List<GameObject> result = GetList(prefabId);
        // A parked object is reused here. An empty list leads to a fresh clone, and a missing list
        // is first created so Destroy can fill it later.
        if (result != null && result.Count > 0) {
            go = result[0];
            result.Remove(go);
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.SetActive(true);
        }
        else if (result != null && result.Count == 0) {
            //加载 然后保存到字典中
            GameObject prefabGO = GetPrefabs(prefabId);

            if (prefabGO != null) {
                go = GameObject.Instantiate(prefabGO, position, rotation);
                // Without this rename the clone would carry Unity's "(Clone)" suffix, and Destroy
                // would find no list for it.
                go.name = prefabId;
            }
            else {
                Debug.LogError("没有这个对象" + prefabId);
            }
        }
        else {
            //加载 然后保存到字典中
            AddList(prefabId);
            GameObject prefabGO = GetPrefabs(prefabId);

            if (prefabGO != null) {
                go = GameObject.Instantiate(prefabGO, position, rotation);
                go.name = prefabId;
            }
            else {
                Debug.LogError("没有这个对象");
            }
        }
        return go;
    }

    public void Destroy(GameObject gameObject) {
        List<GameObject> resources = GetList(gameObject.name);
        if (resources != null) {
            // An object whose name has no list is still deactivated, but it is not kept anywhere.
            resources.Add(gameObject);
        }
        gameObject.transform.parent = null;
        gameObject.SetActive(false);
    }


    #endregion
}
