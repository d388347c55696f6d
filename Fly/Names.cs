/*
 * Resolves the object paths that commands take and builds such paths back for display. Match
 * compares a slash-separated path with each scene object's ancestors from the end, and ShortPath
 * grows a path until Match resolves it to exactly one object. Blocked explains why a tap would
 * miss an object, checking its own state, the CanvasGroups above it, and Overlay components
 * covering it. DrawOrder turns a place in the hierarchy into a sortable number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fly
{
    /// <summary>
    /// How commands name objects: by name, or by a path of names (A/B/C, matched at the end of
    /// the object's path) when names repeat; among same-named siblings "Name#2" is the second.
    /// </summary>
    public static class Names
    {
        /// <summary>
        /// An object matches when its name fits the last segment, its parent fits the one before,
        /// and so on; higher ancestors are not checked. Example: "Menu/Play" matches every Play
        /// whose parent is Menu, wherever Menu sits.
        /// </summary>
        public static List<GameObject> Match(string path)
        {
            string[] parts = path.Split('/');
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 1; i >= 0 && ok; i--)
                {
                    // Running out of ancestors before segments means the path is deeper than the
                    // object, so it cannot match.
                    if (t == null || !SegmentIs(t, parts[i]))
                    {
                        ok = false;
                    }
                    else
                    {
                        t = t.parent;
                    }
                }
                if (ok)
                {
                    found.Add(go);
                }
            }
            return found;
        }

        /// <summary>
        /// Controls whose label (a Text on them or under them) reads text.
        /// </summary>
        public static List<GameObject> Labelled(string text)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                if (go.GetComponent<Selectable>() == null)
                {
                    continue;
                }
                // Inactive texts under the control count too, since the search is called with
                // true.
                foreach (Text t in go.GetComponentsInChildren<Text>(true))
                {
                    if (t.text == text)
                    {
                        found.Add(go);
                        // Breaking keeps a control with two matching texts from being added twice.
                        break;
                    }
                }
            }
            return found;
        }

        private static bool SegmentIs(Transform t, string segment)
        {
            int hash = segment.LastIndexOf('#');
            int index;
            // A segment that starts with '#' or has no number after its last '#' is compared as a
            // plain name.
            if (hash > 0 && int.TryParse(segment.Substring(hash + 1), out index))
            {
                return t.name == segment.Substring(0, hash) && SiblingIndex(t) == index;
            }
            return t.name == segment;
        }

        /// <summary>
        /// 1-based place among the siblings of the same name.
        /// </summary>
        private static int SiblingIndex(Transform t)
        {
            // A root object has no siblings to compare here, so it counts as the first of its
            // name.
            if (t.parent == null)
            {
                return 1;
            }
            int n = 0;
            for (int i = 0; i < t.parent.childCount; i++)
            {
                Transform s = t.parent.GetChild(i);
                if (s.name == t.name)
                {
                    n++;
                }
                if (s == t)
                {
                    return n;
                }
            }
            return 1;
        }

        private static bool NameRepeatsAmongSiblings(Transform t)
        {
            if (t.parent == null)
            {
                return false;
            }
            int n = 0;
            for (int i = 0; i < t.parent.childCount; i++)
            {
                if (t.parent.GetChild(i).name == t.name)
                {
                    n++;
                }
            }
            return n > 1;
        }

        /// <summary>
        /// The shortest path that names this object alone.
        /// </summary>
        public static string ShortPath(GameObject go)
        {
            // Starts from the object's own segment and prepends one ancestor at a time, returning
            // the first path Match resolves to exactly one object; if none is unique the full path
            // up to the root is returned.
            string path = null;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                // The "#n" suffix is added only where the name repeats among siblings, so unique
                // names stay plain.
                string segment = NameRepeatsAmongSiblings(t) ? t.name + "#" + SiblingIndex(t) : t.name;
                path = path == null ? segment : segment + "/" + path;
                if (Match(path).Count == 1)
                {
                    return path;
                }
            }
            return path;
        }

        /// <summary>
        /// Why a tap cannot reach the object, or null when it can.
        /// </summary>
        public static string Blocked(GameObject go)
        {
            // Reasons from the object and its CanvasGroups come first; overlays are checked only
            // when those let the tap through.
            string why = BlockedInGroups(go);
            if (why != null)
            {
                return why;
            }
            foreach (GameObject other in EngineHost.SceneObjects)
            {
                Overlay overlay = other.GetComponent<Overlay>();
                // An overlay counts only when it could itself take taps; one that is hidden or not
                // interactable is ignored.
                if (overlay != null && overlay.over != null && BlockedInGroups(other) == null)
                {
                    foreach (GameObject covered in overlay.over)
                    {
                        // Under is true when the object is the covered one itself or lies
                        // somewhere inside it.
                        if (covered != null && Under(go.transform, covered.transform))
                        {
                            return go.name + " is covered by " + other.name;
                        }
                    }
                }
            }
            return null;
        }

        private static bool Under(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
            {
                if (t == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        private static string BlockedInGroups(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return go.name + " is hidden";
            }
            Selectable s = go.GetComponent<Selectable>();
            if (s != null && (!s.enabled || !s.interactable))
            {
                return go.name + " is not interactable";
            }
            // Walks from the object up to the root; disabled CanvasGroups are ignored, and the
            // first enabled one that stops input gives the reason.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return t.name + " is not interactable";
                    }
                    if (!group.blocksRaycasts)
                    {
                        return t.name + " lets no taps through";
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Place in a depth-first walk of the hierarchy: what comes later is drawn on top.
        /// </summary>
        public static long DrawOrder(GameObject go)
        {
            List<int> path = new List<int>();
            // path holds each level's sibling index from the top down; the root object itself adds
            // no entry.
            for (Transform t = go.transform; t.parent != null; t = t.parent)
            {
                path.Insert(0, IndexIn(t));
            }
            // Base 64 over ten levels, so a later sibling's subtree always sorts after an earlier one's.
            long order = 0;
            for (int level = 0; level < 10; level++)
            {
                // Each index is stored plus one, so 0 means no deeper level and a parent sorts
                // before its children; indexes above 62 share the digit 63 and levels past ten are
                // ignored. Example: path [1, 0] gives digits 2, 1, then zeros.
                order = order * 64 + (level < path.Count ? System.Math.Min(path[level] + 1, 63) : 0);
            }
            return order;
        }

        private static int IndexIn(Transform t)
        {
            for (int i = 0; i < t.parent.childCount; i++)
            {
                if (t.parent.GetChild(i) == t)
                {
                    return i;
                }
            }
            // For a child this is never reached, because the loop always finds t among its
            // parent's children.
            return 0;
        }

        /// <summary>
        /// Searches depth first, each child's subtree before its next sibling, and returns the
        /// first match; the root itself is never compared, and null comes back when nothing
        /// matches.
        /// </summary>
        public static Transform FindChild(Transform root, string name)
        {
            for (int i = 0; i < root.childCount; i++)
            {
                Transform c = root.GetChild(i);
                if (c.name == name)
                {
                    return c;
                }
                Transform deeper = FindChild(c, name);
                if (deeper != null)
                {
                    return deeper;
                }
            }
            return null;
        }

        /// <summary>
        /// The type's short name without its namespace, which the show output uses to name
        /// obstacles.
        /// </summary>
        public static string TypeName(Component c)
        {
            return c.GetType().Name;
        }
    }
}
