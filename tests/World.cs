using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Fly;
using UnityEngine;
using Weltavex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh world for each test that builds a scene: every object destroyed, the game's and the
    /// packages' static fields reset (zeroed, then each type's static initializer run again),
    /// PlayerPrefs cleared and kept in a folder of the test run's own.
    /// </summary>
    public static class World
    {
        private static readonly object _Lock = new object();
        private static bool _Registered;

        public static Host Start(string scene, bool mobile = false)
        {
            lock (_Lock)
            {
                if (!_Registered)
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME",
                        Path.Combine(Path.GetTempPath(), "weltavex-tests-" + Environment.ProcessId));
                    Host.RegisterScenes();
                    _Registered = true;
                }
            }
            return Fresh(scene, mobile, false);
        }

        /// <summary>
        /// Quits (PlayerPrefs are saved to the file), then starts the scene again in a fresh world
        /// that reads PlayerPrefs back from the file, as a new run of the application would.
        /// </summary>
        public static Host Restart(Host host, string scene)
        {
            host.Quit();
            return Fresh(scene, false, true);
        }

        private static Host Fresh(string scene, bool mobile, bool prefsFromFile)
        {
            EngineHost.ResetWorld();
            ResetStatics(typeof(GameManager).Assembly);
            ResetStatics(typeof(DG.Tweening.DOTween).Assembly);
            if (prefsFromFile)
            {
                typeof(PlayerPrefs).GetField("_Loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
            Host host = new Host(mobile);
            host.Load(scene);
            return host;
        }

        public static void Run(Host host, params string[] commands)
        {
            foreach (string command in commands)
            {
                host.Execute(command);
            }
        }

        private static void ResetStatics(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                // The engine resets itself (EngineHost.ResetWorld keeps the registered scenes);
                // compiler-made types hold cached lambdas, and open generics have no fields to set.
                string ns = type.Namespace ?? string.Empty;
                if ((ns.StartsWith("UnityEngine") && ns != "UnityEngine.Advertisements")
                    || type.Name.Contains("<") || type.ContainsGenericParameters)
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
                if (type.TypeInitializer != null)
                {
                    // ConstructorInfo.Invoke does not run a static constructor a second time; a call does.
                    DynamicMethod rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, type.Module, true);
                    ILGenerator il = rerun.GetILGenerator();
                    il.Emit(OpCodes.Call, type.TypeInitializer);
                    il.Emit(OpCodes.Ret);
                    ((Action)rerun.CreateDelegate(typeof(Action)))();
                }
            }
        }
    }
}
