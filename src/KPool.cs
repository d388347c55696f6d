using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Weltavex
{
    /// <summary>
    /// A pool per prefab. Despawn deactivates an instance and keeps it for the next Spawn of the same
    /// prefab, which reactivates it with the state it had (fields, children, position unless a new
    /// one is given); a new instance is made only when none is free.
    /// </summary>
    public static class KPool
    {
        // Free instances by prefab.
        private static Dictionary<GameObject, List<GameObject>> _FreeDic = new Dictionary<GameObject, List<GameObject>>();
        // The prefab each instance was made from.
        private static Dictionary<GameObject, GameObject> _PrefabDic = new Dictionary<GameObject, GameObject>();

        public static GameObject Spawn(GameObject prefab)
        {
            return Spawn(prefab, false, Vector3.zero, Quaternion.identity, null);
        }

        public static T Spawn<T>(T prefab) where T : Component
        {
            return Spawn(prefab.gameObject).GetComponent<T>();
        }

        public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            return Spawn(prefab.gameObject, true, position, rotation, null).GetComponent<T>();
        }

        /// <summary>
        /// With a parent, position and rotation are local to it.
        /// </summary>
        public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent) where T : Component
        {
            return Spawn(prefab.gameObject, true, position, rotation, parent).GetComponent<T>();
        }

        public static void Despawn(Component instance)
        {
            if (instance != null)
            {
                Despawn(instance.gameObject);
            }
        }

        public static void Despawn(GameObject instance)
        {
            if (instance == null)
            {
                return;
            }
            instance.SetActive(false);
            GameObject prefab;
            if (!_PrefabDic.TryGetValue(instance, out prefab))
            {
                return;
            }
            List<GameObject> freeList = _FreeDic[prefab];
            if (!freeList.Contains(instance))
            {
                freeList.Add(instance);
            }
        }

        private static GameObject Spawn(GameObject prefab, bool placeFlag, Vector3 position, Quaternion rotation, Transform parent)
        {
            List<GameObject> freeList;
            if (!_FreeDic.TryGetValue(prefab, out freeList))
            {
                freeList = new List<GameObject>();
                _FreeDic[prefab] = freeList;
            }

            GameObject go = null;
            // Instances destroyed while free (by a scene change) compare equal to null and are dropped.
            while (go == null && freeList.Count > 0)
            {
                go = freeList[freeList.Count - 1];
                freeList.RemoveAt(freeList.Count - 1);
            }

            bool reused = go != null;
            if (!reused)
            {
                go = Object.Instantiate(prefab);
                _PrefabDic[go] = prefab;
            }

            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                go.transform.localPosition = position;
                go.transform.localRotation = rotation;
            }
            else if (placeFlag)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }

            if (reused)
            {
                go.SetActive(true);
            }
            return go;
        }
    }
}
