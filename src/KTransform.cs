using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Weltavex
{
    public static class KTransform
    {
        /// <summary>
        /// A position and Euler angles set in the inspector.
        /// </summary>
        [Serializable]
        public class SimpleTrans
        {
            public Vector3 pos;
            public Vector3 rot;
        }

        /// <summary>
        /// A new empty object under parent; rectFlag gives it a RectTransform for UI. Without
        /// worldPositionStays it sits at the parent's origin at scale one.
        /// </summary>
        public static GameObject InstantiateGO(string name, Transform parent, bool rectFlag, bool worldPositionStays)
        {
            GameObject go = rectFlag ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent, worldPositionStays);
            return go;
        }

        /// <summary>
        /// A copy of the prefab under parent, keeping the prefab's local position, rotation and
        /// scale; returns the copy's component of the prefab's type.
        /// </summary>
        public static T InstantiateComByPrefabTrans<T>(T prefab, Transform parent) where T : Component
        {
            return InstantiateGOByPrefabTrans(prefab.gameObject, parent).GetComponent<T>();
        }

        public static GameObject InstantiateGOByPrefabTrans(GameObject prefab, Transform parent)
        {
            GameObject go = Object.Instantiate(prefab);
            go.transform.SetParent(parent, false);
            return go;
        }

        public static void DestroyChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
