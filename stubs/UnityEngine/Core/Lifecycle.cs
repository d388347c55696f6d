// Stand-in for the engine's object lifecycle: Awake, OnEnable, Start, the updates, OnDisable and OnDestroy by name.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    // The lifecycle methods one component type has, found by name on the class and its base classes.
    internal sealed class LifecycleInfo
    {
        private static readonly Dictionary<Type, LifecycleInfo> _Cache = new Dictionary<Type, LifecycleInfo>();

        public Action<Component> Awake;
        public Action<Component> OnEnable;
        public Action<Component> Start;
        public Action<Component> FixedUpdate;
        public Action<Component> Update;
        public Action<Component> LateUpdate;
        public Action<Component> OnDisable;
        public Action<Component> OnDestroy;
        public Action<Component> OnGUI;
        public Action<Component, bool> OnApplicationPause;
        public Action<Component, Collider> OnTriggerEnter;
        public bool InFrameLoop;

        public static LifecycleInfo Of(Type type)
        {
            LifecycleInfo info;
            if (!_Cache.TryGetValue(type, out info))
            {
                info = new LifecycleInfo();
                info.Awake = Find0(type, "Awake");
                info.OnEnable = Find0(type, "OnEnable");
                info.Start = Find0(type, "Start");
                info.FixedUpdate = Find0(type, "FixedUpdate");
                info.Update = Find0(type, "Update");
                info.LateUpdate = Find0(type, "LateUpdate");
                info.OnDisable = Find0(type, "OnDisable");
                info.OnDestroy = Find0(type, "OnDestroy");
                info.OnGUI = Find0(type, "OnGUI");
                info.OnApplicationPause = (Action<Component, bool>)Find1(type, "OnApplicationPause", typeof(bool));
                info.OnTriggerEnter = (Action<Component, Collider>)Find1(type, "OnTriggerEnter", typeof(Collider));
                info.InFrameLoop = info.Start != null || info.FixedUpdate != null || info.Update != null
                    || info.LateUpdate != null || info.OnGUI != null;
                _Cache[type] = info;
            }
            return info;
        }

        internal static MethodInfo FindMethod(Type type, string name, Type arg)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            Type[] args = arg == null ? Type.EmptyTypes : new Type[] { arg };
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, args, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        private static Action<Component> Find0(Type type, string name)
        {
            MethodInfo m = FindMethod(type, name, null);
            if (m == null)
            {
                return null;
            }
            ParameterExpression c = Expression.Parameter(typeof(Component), "c");
            Expression call = Expression.Call(Expression.Convert(c, m.DeclaringType), m);
            return Expression.Lambda<Action<Component>>(call, c).Compile();
        }

        private static Delegate Find1(Type type, string name, Type arg)
        {
            MethodInfo m = FindMethod(type, name, arg);
            if (m == null)
            {
                return null;
            }
            ParameterExpression c = Expression.Parameter(typeof(Component), "c");
            ParameterExpression a = Expression.Parameter(arg, "a");
            Expression call = Expression.Call(Expression.Convert(c, m.DeclaringType), m, a);
            Type delegateType = typeof(Action<,>).MakeGenericType(typeof(Component), arg);
            return Expression.Lambda(delegateType, call, c, a).Compile();
        }
    }

    internal static class Lifecycle
    {
        // Every GameObject made and not yet dropped, in creation order.
        internal static readonly List<GameObject> AllObjects = new List<GameObject>();
        // Components whose type has a frame-loop method.
        internal static readonly List<Component> Looping = new List<Component>();
        private static readonly List<Object> _PendingDestroy = new List<Object>();
        internal static bool InFrame;

        internal static void Register(GameObject go)
        {
            AllObjects.Add(go);
        }

        internal static void Call(Action<Component> method, Component c)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method(c);
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e);
            }
        }

        internal static bool Participates(Component c)
        {
            GameObject go = c._gameObject;
            return !c._destroyed && c.LifecycleEnabled && go.activeInHierarchy && go.IsSceneObject;
        }

        internal static Component AddComponent(GameObject go, Type type, bool runLifecycle)
        {
            if (go._destroyed)
            {
                throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("Cannot add component of type " + type);
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return go._transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            c._info = LifecycleInfo.Of(type);
            go._components.Add(c);
            if (c._info.InFrameLoop)
            {
                Looping.Add(c);
            }
            if (runLifecycle)
            {
                ReconcileComponent(c);
            }
            return c;
        }

        // Brings one component's Awake / OnEnable / OnDisable state in line with its object's activity and enabled flag.
        internal static void ReconcileComponent(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            GameObject go = c._gameObject;
            bool active = go.activeInHierarchy && go.IsSceneObject;
            if (active && !c._awoken)
            {
                c._awoken = true;
                Call(c._info.Awake, c);
                if (c._destroyed)
                {
                    return;
                }
                active = go.activeInHierarchy && go.IsSceneObject;
            }
            bool want = active && c.LifecycleEnabled;
            if (want && !c._onEnabled)
            {
                c._onEnabled = true;
                Call(c._info.OnEnable, c);
            }
            else if (!want && c._onEnabled)
            {
                c._onEnabled = false;
                Call(c._info.OnDisable, c);
            }
        }

        // Reconciles every component of the object and of everything under it, parents first.
        internal static void Reconcile(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }
            Component[] comps = go._components.ToArray();
            foreach (Component c in comps)
            {
                if (c._info != null)
                {
                    ReconcileComponent(c);
                }
            }
            Transform[] children = go._transform._children.ToArray();
            foreach (Transform child in children)
            {
                Reconcile(child._gameObject);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
            {
                return;
            }
            // During a frame the object is only queued, and FlushDestroy destroys it later;
            // outside a frame it is destroyed at once. Unity's Destroy always waits until after
            // the current update loop, and it keeps DestroyImmediate for immediate removal.
            if (InFrame)
            {
                if (!_PendingDestroy.Contains(obj))
                {
                    _PendingDestroy.Add(obj);
                }
            }
            else
            {
                DestroyNow(obj);
            }
        }

        // Carries out the destructions asked for during the frame's last phase.
        internal static void FlushDestroy()
        {
            while (_PendingDestroy.Count > 0)
            {
                Object o = _PendingDestroy[0];
                _PendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyObject(go);
                if (go._transform._parent != null)
                {
                    go._transform._parent._children.Remove(go._transform);
                    go._transform._parent = null;
                }
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the Transform of " + c.name + " is not allowed");
                    return;
                }
                DestroyComponent(c);
                c._gameObject._components.Remove(c);
                return;
            }
            obj._destroyed = true;
        }

        private static void DestroyObject(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is Transform))
                {
                    DestroyComponent(c);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                DestroyObject(child._gameObject);
            }
            go._transform._destroyed = true;
            go._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            if (c._onEnabled)
            {
                c._onEnabled = false;
                Call(c._info.OnDisable, c);
            }
            if (c._awoken)
            {
                Call(c._info.OnDestroy, c);
            }
            c._destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            Component c = target as Component;
            GameObject go = c != null ? c._gameObject : target as GameObject;
            if (go != null)
            {
                // This marks the root of the hierarchy even when the target sits under a parent,
                // whereas Unity warns that DontDestroyOnLoad works only for root GameObjects and
                // components on them.
                go._transform.root._gameObject._dontDestroy = true;
            }
        }

        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                MethodInfo m = null;
                object[] args = null;
                if (value != null)
                {
                    m = LifecycleInfo.FindMethod(c.GetType(), methodName, value.GetType());
                    args = new object[] { value };
                }
                if (m == null)
                {
                    m = LifecycleInfo.FindMethod(c.GetType(), methodName, null);
                    args = null;
                }
                if (m == null)
                {
                    // A component without a matching method is skipped. Nothing is logged even
                    // when no component receives the message, whereas Unity's SendMessage logs an
                    // error for a missing receiver by default.
                    continue;
                }
                try
                {
                    m.Invoke(c, args);
                }
                catch (TargetInvocationException e)
                {
                    EngineHost.ReportException(e.InnerException);
                }
            }
        }

        // Drops destroyed entries from the lists.
        internal static void Compact()
        {
            AllObjects.RemoveAll(IsDestroyed);
            Looping.RemoveAll(IsDestroyed);
        }

        private static bool IsDestroyed(Object o)
        {
            return o._destroyed;
        }

        internal static void Reset()
        {
            _PendingDestroy.Clear();
            InFrame = false;
        }
    }
}
