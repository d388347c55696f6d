// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour.

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        // Lifecycle bookkeeping, see Lifecycle.
        internal bool _awoken;
        internal bool _onEnabled;
        internal bool _started;
        internal LifecycleInfo _info;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject._transform; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        internal virtual bool LifecycleEnabled
        {
            get { return true; }
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (!_destroyed && _gameObject != null)
                {
                    Lifecycle.ReconcileComponent(this);
                }
            }
        }

        internal void SetEnabledQuietly(bool value)
        {
            _enabled = value;
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject.activeInHierarchy; }
        }

        internal override bool LifecycleEnabled
        {
            get { return _enabled; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
