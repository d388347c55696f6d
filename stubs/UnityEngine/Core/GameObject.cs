// Stand-in for UnityEngine.GameObject: components, activity, tag and layer; every object carries a RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal readonly RectTransform _transform;
        internal bool _activeSelf = true;
        internal bool _assetRoot;
        internal bool _dontDestroy;

        /// <summary>
        /// Any int is kept, while Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted, while Unity throws for a tag not defined in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Lifecycle.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = _transform;
                while (t != null)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                    t = t._parent;
                }
                return true;
            }
        }

        // True when the object is not an asset (prefab) and belongs to the running world.
        internal bool IsSceneObject
        {
            get { return !_transform.root._gameObject._assetRoot; }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Lifecycle.Reconcile(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component c = GetComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in _transform._children)
            {
                c = child._gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(includeInactive, list);
            }
            return list.ToArray();
        }

        private void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !_activeSelf)
            {
                return;
            }
            foreach (Component c in _components)
            {
                if (c is T)
                {
                    results.Add((T)(object)c);
                }
            }
            foreach (Transform child in _transform._children)
            {
                child._gameObject.CollectInChildren(includeInactive, results);
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            Transform t = _transform;
            while (t != null)
            {
                if (t._gameObject.activeInHierarchy)
                {
                    Component c = t._gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
                t = t._parent;
            }
            return null;
        }

        public void SendMessage(string methodName, object value)
        {
            Lifecycle.SendMessage(this, methodName, value);
        }

        /// <summary>
        /// Matches the whole name only, where Unity reads a name containing '/' as a path down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.LiveSceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

    }
}
