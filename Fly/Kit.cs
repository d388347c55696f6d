/*
 * Builds scene objects for the scene builders. Root makes each top-level object inactive and
 * records it in one shared static list. Child and the UI and art helpers attach parts beneath
 * those roots. ActivateRoots turns the recorded roots on and empties the list, so it must come
 * after every field of a build is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fly
{
    /// <summary>
    /// Small helpers the scene builders use: objects, UI pieces and blank art. A scene is built
    /// under inactive roots, its fields are set, then the roots are activated, so every Awake
    /// finds its fields set, as when Unity loads a scene file.
    /// </summary>
    public static class Kit
    {
        /// <summary>
        /// Roots waiting for ActivateRoots, in creation order; it is shared by every build until
        /// the next ActivateRoots clears it.
        /// </summary>
        private static readonly List<GameObject> _Roots = new List<GameObject>();

        public static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            _Roots.Add(go);
            return go;
        }

        /// <summary>
        /// Activates the roots made since the last call, in the order they were made.
        /// </summary>
        public static void ActivateRoots()
        {
            // Copying and clearing first means a root made by an Awake during SetActive lands in
            // the emptied list for a later call, instead of changing the list being looped over,
            // which would throw.
            List<GameObject> roots = new List<GameObject>(_Roots);
            _Roots.Clear();
            foreach (GameObject go in roots)
            {
                // A root of a build that failed half-way may have been destroyed since.
                if (go != null)
                {
                    // Activating a root also runs Awake on its active children, so Inactive
                    // children stay asleep.
                    go.SetActive(true);
                }
            }
        }

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            // Passing false keeps the child's default local position, rotation and scale, so it
            // sits at the parent's origin.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static GameObject Child(GameObject parent, string name, Vector3 localPos)
        {
            GameObject go = Child(parent, name);
            go.transform.localPosition = localPos;
            return go;
        }

        /// <summary>
        /// Makes go the scene's main camera.
        /// </summary>
        public static GameObject MainCamera(GameObject go)
        {
            go.tag = "MainCamera";
            go.AddComponent<Camera>();
            return go;
        }

        public static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        // ---- UI ----

        public static RectTransform Rect(GameObject go, float w, float h)
        {
            // The cast throws unless go already has a RectTransform, as it does once a UI
            // component such as Image or Text has been added.
            RectTransform rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        public static CanvasGroup Group(GameObject go, bool shown)
        {
            CanvasGroup cg = go.AddComponent<CanvasGroup>();
            cg.alpha = shown ? 1f : 0f;
            // A hidden group is invisible and lets taps through, yet stays interactable, so
            // showing it only needs alpha and blocksRaycasts set back.
            cg.blocksRaycasts = shown;
            cg.interactable = true;
            return cg;
        }

        public static Text Text(GameObject parent, string name, string text)
        {
            Text t = Child(parent, name).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(GameObject parent, string name)
        {
            return Child(parent, name).AddComponent<Image>();
        }

        /// <summary>
        /// A button with its image, and a label when one is given.
        /// </summary>
        public static Button Button(GameObject parent, string name, string label = null)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<Image>();
            Button b = go.AddComponent<Button>();
            // With no label, the button gets no Text child.
            if (label != null)
            {
                Text(go, "Text", label);
            }
            return b;
        }

        public static Toggle Toggle(GameObject parent, string name, ToggleGroup group, bool on)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<Image>();
            Toggle t = go.AddComponent<Toggle>();
            t.isOn = on;
            // A null group leaves the toggle ungrouped.
            if (group != null)
            {
                t.group = group;
            }
            return t;
        }

        public static Slider Slider(GameObject parent, string name, float value)
        {
            Slider s = Child(parent, name).AddComponent<Slider>();
            s.minValue = 0;
            s.maxValue = 1;
            // The value is set after the range, so Unity clamps it into 0..1; for example, 1.5
            // becomes 1.
            s.value = value;
            return s;
        }

        public static Animator Animator(GameObject go)
        {
            return go.AddComponent<Animator>();
        }

        // ---- blank art ----

        public static Texture2D Texture(string name)
        {
            Texture2D t = new Texture2D(1, 1);
            t.name = name;
            return t;
        }

        public static Sprite Sprite(string name)
        {
            // The sprite covers the whole 1x1 texture, with its pivot at the bottom-left corner.
            Sprite s = UnityEngine.Sprite.Create(Texture(name), new UnityEngine.Rect(0, 0, 1, 1), Vector2.zero);
            s.name = name;
            return s;
        }

        public static Material Material(string name)
        {
            Material m = new Material(Shader.Find("Standard"));
            m.name = name;
            return m;
        }

        public static AudioClip Clip(string name, float seconds)
        {
            // The sample count is seconds times 44100, truncated; for example, 0.5 seconds gives
            // 22050 samples per channel, in stereo and not streamed.
            return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
        }

        public static ParticleSystem Particle(GameObject parent, string name)
        {
            return Child(parent, name).AddComponent<ParticleSystem>();
        }

        public static ParticleSystem ParticlePrefab(string name)
        {
            return EngineHost.CreatePrefab(name).AddComponent<ParticleSystem>();
        }
    }
}
