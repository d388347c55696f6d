// Stand-in for the engine's player loop: scenes, frames and messages, driven by the host (Fly) and the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly Dictionary<string, Action> _Builders = new Dictionary<string, Action>();
        private static readonly List<Exception> _Exceptions = new List<Exception>();
        // The frame loop's components, taken at the frame's start; those added during the frame wait for the next.
        private static readonly List<Component> _Frame = new List<Component>();
        private static string _CurrentScene;
        private static string _PendingScene;
        private static double _FixedAccumulator;

        public static string CurrentScene
        {
            get { return _CurrentScene; }
        }

        public static bool QuitRequested { get; internal set; }

        // Exceptions thrown by the scripts' messages; each is logged as Unity does and the frame goes on.
        public static List<Exception> Exceptions
        {
            get { return _Exceptions; }
        }

        public static List<GameObject> SceneObjects
        {
            get { return new List<GameObject>(LiveSceneObjects()); }
        }

        // The scene's objects without a copy, for lookups that make and destroy nothing while they run.
        internal static IEnumerable<GameObject> LiveSceneObjects()
        {
            foreach (GameObject go in Lifecycle.AllObjects)
            {
                if (!go._destroyed && go.IsSceneObject)
                {
                    yield return go;
                }
            }
        }

        public static void RegisterScene(string name, Action builder)
        {
            _Builders[name] = builder;
        }

        internal static bool HasScene(string name)
        {
            return _Builders.ContainsKey(name);
        }

        internal static void RequestLoad(string name)
        {
            _PendingScene = name;
        }

        public static void LoadScene(string name)
        {
            Action builder;
            if (!_Builders.TryGetValue(name, out builder))
            {
                throw new ArgumentException("No scene registered as " + name);
            }
            _PendingScene = null;
            bool inFrame = Lifecycle.InFrame;
            Lifecycle.InFrame = false;
            Lifecycle.FlushDestroy();
            foreach (GameObject go in Lifecycle.AllObjects.ToArray())
            {
                if (!go._destroyed && go._transform._parent == null && go.IsSceneObject && !go._dontDestroy)
                {
                    Lifecycle.DestroyNow(go);
                }
            }
            Lifecycle.Compact();
            _CurrentScene = name;
            builder();
            Lifecycle.InFrame = inFrame;
        }

        public static void Step()
        {
            if (_PendingScene != null)
            {
                LoadScene(_PendingScene);
            }
            Lifecycle.Compact();
            // Each frame advances by a fixed 1/targetFrameRate seconds, or 1/30 when no rate is
            // set, where Unity measures the real time the frame took.
            float dt = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f;
            Time.BeginFrame(dt);
            Lifecycle.InFrame = true;
            _Frame.AddRange(Lifecycle.Looping);
            try
            {
                foreach (Component c in _Frame)
                {
                    EnsureStarted(c);
                }
                _FixedAccumulator += Time.deltaTime;
                while (_FixedAccumulator >= Time.FixedDeltaTime - 1e-6)
                {
                    _FixedAccumulator -= Time.FixedDeltaTime;
                    Time.inFixedStep = true;
                    RunPhase(i => i.FixedUpdate);
                    Time.inFixedStep = false;
                    Lifecycle.FlushDestroy();
                }
                RunPhase(i => i.Update);
                Lifecycle.FlushDestroy();
                RunPhase(i => i.LateUpdate);
                Lifecycle.FlushDestroy();
                GUI.BeginFrame();
                // OnGUI runs once a frame here, while Unity calls it at least twice a frame, for
                // layout and for repaint, and again for each input event.
                RunPhase(i => i.OnGUI);
                Lifecycle.FlushDestroy();
            }
            finally
            {
                _Frame.Clear();
                Time.inFixedStep = false;
                Lifecycle.InFrame = false;
            }
            Input.EndFrame();
        }

        private static void EnsureStarted(Component c)
        {
            if (!c._started && Lifecycle.Participates(c))
            {
                c._started = true;
                Lifecycle.Call(c._info.Start, c);
            }
        }

        // Calls one frame-loop method on each component of the frame that has it and takes part, starting it first if due.
        private static void RunPhase(Func<LifecycleInfo, Action<Component>> method)
        {
            foreach (Component c in _Frame)
            {
                Action<Component> m = method(c._info);
                if (m == null)
                {
                    continue;
                }
                EnsureStarted(c);
                if (Lifecycle.Participates(c))
                {
                    Lifecycle.Call(m, c);
                }
            }
        }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - 1e-4f;
            while (Time.unscaledTime < end)
            {
                Step();
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            bool inFrame = Lifecycle.InFrame;
            Lifecycle.InFrame = true;
            foreach (GameObject go in SceneObjects)
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c._info != null && c._info.OnApplicationPause != null && !c._destroyed && go.activeInHierarchy)
                    {
                        CallMessage(c, c._info.OnApplicationPause, paused);
                    }
                }
            }
            EndMessage(inFrame);
        }

        public static void SendTriggerEnter(GameObject target, Collider other)
        {
            bool inFrame = Lifecycle.InFrame;
            Lifecycle.InFrame = true;
            foreach (Component c in target._components.ToArray())
            {
                if (c._info != null && c._info.OnTriggerEnter != null && Lifecycle.Participates(c))
                {
                    CallMessage(c, c._info.OnTriggerEnter, other);
                }
            }
            EndMessage(inFrame);
        }

        private static void CallMessage<T>(Component c, Action<Component, T> method, T arg)
        {
            try
            {
                method(c, arg);
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        // Objects destroyed by a message sent between frames go at its end, as at the end of a frame.
        private static void EndMessage(bool inFrame)
        {
            Lifecycle.InFrame = inFrame;
            if (!inFrame)
            {
                Lifecycle.FlushDestroy();
            }
        }

        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go._assetRoot = true;
            return go;
        }

        public static void ResetWorld()
        {
            Lifecycle.Reset();
            foreach (GameObject go in Lifecycle.AllObjects.ToArray())
            {
                if (!go._destroyed && go._transform._parent == null)
                {
                    Lifecycle.DestroyNow(go);
                }
            }
            Lifecycle.AllObjects.Clear();
            Lifecycle.Looping.Clear();
            _PendingScene = null;
            _CurrentScene = null;
            _FixedAccumulator = 0;
            QuitRequested = false;
            _Exceptions.Clear();
            PlayerPrefs.ResetMemory();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            SystemInfo.Reset();
            Application.Reset();
            Resources.Reset();
            GUI.BeginFrame();
        }

        internal static void ReportException(Exception e)
        {
            _Exceptions.Add(e);
            Debug.LogException(e);
        }
    }
}
