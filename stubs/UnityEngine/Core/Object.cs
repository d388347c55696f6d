// Stand-in for UnityEngine.Object: names, destruction (a destroyed object equals null) and Instantiate.
using System;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && other != null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(b, null))
            {
                return !IsAlive(a);
            }
            if (ReferenceEquals(a, null))
            {
                return !IsAlive(b);
            }
            return false;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        /// <summary>
        /// Whether this destroys at once or waits depends on Lifecycle.InFrame. Unity's Destroy
        /// also takes an optional delay in seconds, which this stub has no overload for.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Lifecycle.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Lifecycle.DontDestroyOnLoad(target);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiation.Instantiate(original);
        }
    }
}
