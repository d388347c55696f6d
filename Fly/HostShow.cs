/*
 * Builds a plain-text snapshot of the running game for the show command. ShowText writes a header
 * with the scene and unscaled time. It then writes either the game's state, only when a
 * GameManager exists and the scene is "Fly", or the scene's root objects. After that come every
 * canvas's panels and controls, any HUD lines, and the toasts, sounds and analytics events that
 * arrived since the previous show. The three counters are the only state kept between calls, each
 * recording how far into its list the last show got.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Weltavex;

namespace Fly
{
    /// <summary>
    /// The show command: the screen as text.
    /// </summary>
    public partial class Host
    {
        /// <summary>
        /// How many AndroidToast.Shown entries earlier shows have already printed; Since moves it
        /// to the list's end on every show, and the two counters below do the same for sounds and
        /// events.
        /// </summary>
        private int _shownToasts;
        private int _shownSounds;
        private int _shownEvents;

        /// <summary>
        /// Prints the screen: every visible panel with its texts and controls, the plane and the
        /// obstacles ahead, the game's state, and the toasts, sounds and analytics events since the
        /// last show.
        /// </summary>
        public string Show()
        {
            return Capture(() => Print(ShowText()));
        }

        private string ShowText()
        {
            StringBuilder sb = new StringBuilder();
            // unscaledTime keeps advancing while timeScale is zero, so the header time still moves
            // when the game is stopped.
            sb.Append("== ").Append(EngineHost.CurrentScene).Append(" at ").Append(F(Time.unscaledTime)).Append(" s");
            if (Time.timeScale == 0)
            {
                sb.Append(" (time stopped)");
            }
            sb.AppendLine();
            if (GameManager.Instance != null && EngineHost.CurrentScene == "Fly")
            {
                ShowGame(sb);
            }
            else
            {
                ShowObjects(sb);
            }
            ShowPanels(sb);
            if (GUI.Drawn.Count > 0)
            {
                sb.Append("hud: ").AppendLine(string.Join(" | ", GUI.Drawn));
            }
            Since(sb, "toasts", AndroidToast.Shown, ref _shownToasts);
            Since(sb, "sounds", AudioController.Played, ref _shownSounds);
            Since(sb, "events", GameAnalyticsSDK.GameAnalytics.Recorded, ref _shownEvents);
            // Every section ends with AppendLine, so trimming only drops the final line break and
            // leaves no blank tail.
            return sb.ToString().TrimEnd('\n', '\r');
        }

        /// <summary>
        /// Prints the entries added since the last call, then moves the counter to the end.
        /// Example: counter 3 and a list of 5 prints entries 3 and 4 and leaves the counter at 5; a
        /// later call with no new entries prints nothing.
        /// </summary>
        private static void Since(StringBuilder sb, string what, List<string> list, ref int shown)
        {
            // A list shorter than the counter has been cleared or replaced, so printing starts
            // again from its first entry instead of calling GetRange with a negative count.
            if (shown > list.Count)
            {
                shown = 0;
            }
            if (list.Count > shown)
            {
                sb.Append(what).Append(": ").AppendLine(string.Join(", ", list.GetRange(shown, list.Count - shown)));
            }
            shown = list.Count;
        }

        private static void ShowGame(StringBuilder sb)
        {
            sb.Append("game: ").Append(GameManager.CurrStatus).Append(", mode ").Append(GameManager.CurrGameType);
            if (GameManager.Pause)
            {
                sb.Append(", paused");
            }
            // The round count is read straight from the PlayerPrefs key "RoundNum" and reads 0
            // when it was never saved.
            sb.Append(", score ").Append(GameManager.Score)
                .Append(", best ").Append(GameManager.HighestScore)
                .Append(", average ").Append(F(GameManager.AverageScore))
                .Append(" over ").Append(PlayerPrefs.GetInt("RoundNum", 0)).Append(" rounds")
                .Append(", distance ").Append(F(GameManager.Voyage)).Append("KM")
                .Append(" (round ").Append(F(GameManager.SingleVoyage)).Append("KM)")
                .Append(", progress ").Append(F(GameManager.Progress)).AppendLine();
            sb.Append("look: theme ").Append(RenderManager.CurrTheme)
                .Append(", colour ").Append(Hex(RenderManager.CurrColor))
                .Append(", quality ").Append(KQuality.Quality)
                .Append(", language ").Append(LocalizationManager.CurrentLanguageCode)
                .Append(", input ").Append(InputManager.InputType);
            // The secure mark is added only for touch input, even if the flag is set under another
            // input type.
            if (InputManager.InputType == InputManager.inputTypeEnum.Touch && InputManager.SecureTouchFlag)
            {
                sb.Append(" (secure)");
            }
            sb.Append(" ").Append(V2(InputManager.InputData))
                .Append(", pieces ").Append(PiecesManager.UnlockedPieceCount).Append("/").Append(PiecesManager.PieceCount)
                .Append(", zen ").Append(GameManager.ZenUnlockFlag ? "unlocked" : "locked").AppendLine();
            ShowMusic(sb);
            ShowWorld(sb);

            PlaneController plane = PlaneController.Instance;
            if (plane != null)
            {
                Transform t = plane.transform;
                sb.Append("plane: at ").Append(V3(t.position)).Append(", roll ").Append(F(t.eulerAngles.z))
                    .Append(", speed ").Append(F(PlaneController.CurrSpeed)).AppendLine();
                // ahead collects obstacles first, nearest first, then floating texts in
                // scene-object order.
                List<string> ahead = new List<string>();
                List<PlaneCollision> sorted = new List<PlaneCollision>();
                foreach (PlaneCollision c in CollisionSpawner.spawnList)
                {
                    // Only active obstacles in front of the plane (larger z) are kept; the null
                    // check skips destroyed entries still in spawnList.
                    if (c != null && c.gameObject.activeInHierarchy && c.transform.position.z > t.position.z)
                    {
                        sorted.Add(c);
                    }
                }
                sorted.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
                foreach (PlaneCollision c in sorted)
                {
                    // The opening is the position of the first descendant named "Channel" when
                    // there is one, otherwise the obstacle's own position.
                    Transform channel = Names.FindChild(c.transform, "Channel");
                    Vector3 open = channel != null ? channel.position : c.transform.position;
                    ahead.Add(Names.TypeName(c) + " in " + F(c.transform.position.z - t.position.z)
                              + " (opening at " + F(open.x) + "," + F(open.y) + ", turned " + F(c.transform.eulerAngles.z) + ")");
                }
                foreach (GameObject go in EngineHost.SceneObjects)
                {
                    FlowText text = go.GetComponent<FlowText>();
                    // Texts up to 10 units behind the plane are still listed, so their distance
                    // can be negative, for example -4 for one just passed.
                    if (text != null && go.activeInHierarchy && text.TMPRO != null && text.TMPRO.text.Length > 0
                        && go.transform.position.z > t.position.z - 10)
                    {
                        ahead.Add("text \"" + text.TMPRO.text + "\" in " + F(go.transform.position.z - t.position.z));
                    }
                }
                if (ahead.Count > 0)
                {
                    sb.Append("ahead: ").AppendLine(string.Join("; ", ahead));
                }
            }
        }

        /// <summary>
        /// Fog, the world's bend, and the tunnel's rings and ghost planes.
        /// </summary>
        private static void ShowWorld(StringBuilder sb)
        {
            sb.Append("world: fog ").Append(F(RenderSettings.fogStartDistance)).Append("..").Append(F(RenderSettings.fogEndDistance));
            // The bend is printed only when a CurvedWorld controller exists to read it from.
            if (VacuumShaders.CurvedWorld.CurvedWorld_Controller.get != null)
            {
                sb.Append(", bend ").Append(V2(VacuumShaders.CurvedWorld.CurvedWorld_Controller.get.GetBend()));
            }
            int rings = 0, ghosts = 0;
            GameObject ringParent = GameObject.Find("ringParent");
            // The loop condition also covers a missing ringParent, in which case both counts stay
            // zero and no tunnel part is printed.
            for (int i = 0; ringParent != null && i < ringParent.transform.childCount; i++)
            {
                GameObject child = ringParent.transform.GetChild(i).gameObject;
                // Only children active themselves are counted; one carrying GhostPlaneMove is a
                // ghost plane, anything else counts as a ring.
                if (child.activeSelf)
                {
                    if (child.GetComponent<GhostPlaneMove>() != null)
                    {
                        ghosts++;
                    }
                    else
                    {
                        rings++;
                    }
                }
            }
            if (rings + ghosts > 0)
            {
                sb.Append(", tunnel rings ").Append(rings).Append(", ghost planes ").Append(ghosts);
            }
            sb.AppendLine();
        }

        private static void ShowMusic(StringBuilder sb)
        {
            AudioManager audio = AudioManager.Instance;
            if (audio == null)
            {
                return;
            }
            sb.Append("music: ");
            AudioSource game = audio.gameMusicAS;
            AudioSource idle = audio.idleMusicAS;
            List<string> parts = new List<string>();
            if (game != null && game.clip != null && game.isPlaying)
            {
                string title = game.clip.name;
                // Maps the playing clip to its entry's display name; if several entries share the
                // clip the last one wins, and with no match the clip's asset name stays.
                foreach (AudioManager.Music m in audio.musicArr)
                {
                    if (m.clip == game.clip)
                    {
                        title = m.name;
                    }
                }
                parts.Add("track " + title + " (volume " + F(game.volume) + ")");
            }
            if (idle != null && idle.isPlaying)
            {
                parts.Add("menu music (volume " + F(idle.volume) + ")");
            }
            // "none" marks an AudioManager with neither source playing.
            sb.AppendLine(parts.Count > 0 ? string.Join(", ", parts) : "none");
        }

        /// <summary>
        /// Outside the Fly scene: the root objects and where they are.
        /// </summary>
        private static void ShowObjects(StringBuilder sb)
        {
            List<string> items = new List<string>();
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                // Canvas roots are skipped here because ShowPanels lists them.
                if (go.transform.parent == null && go.activeInHierarchy && go.GetComponent<Canvas>() == null)
                {
                    items.Add(go.name + " " + V3(go.transform.position));
                }
            }
            if (items.Count > 0)
            {
                sb.Append("objects: ").AppendLine(string.Join("; ", items));
            }
        }

        /// <summary>
        /// Each visible panel (a CanvasGroup seen through all those above it) with its texts and
        /// controls; a control a tap cannot reach is marked with "(no taps)".
        /// </summary>
        private static void ShowPanels(StringBuilder sb)
        {
            // Only root objects with a Canvas are walked; each direct child with a CanvasGroup
            // becomes its own bracketed line, while every other direct child adds to one shared
            // "[screen]" line for that canvas.
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                if (go.transform.parent == null && go.GetComponent<Canvas>() != null && go.activeInHierarchy)
                {
                    List<string> loose = new List<string>();
                    for (int i = 0; i < go.transform.childCount; i++)
                    {
                        Transform child = go.transform.GetChild(i);
                        if (child.GetComponent<CanvasGroup>() != null)
                        {
                            Panel(sb, child);
                        }
                        else
                        {
                            Collect(child, loose);
                        }
                    }
                    if (loose.Count > 0)
                    {
                        sb.Append("[screen] ").AppendLine(string.Join("  ", loose));
                    }
                }
            }
        }

        private static void Panel(StringBuilder sb, Transform panel)
        {
            // A panel faded below alpha 0.01 counts as invisible even while it is still active.
            if (!panel.gameObject.activeInHierarchy || panel.GetComponent<CanvasGroup>().alpha < 0.01f)
            {
                return;
            }
            List<string> items = new List<string>();
            for (int i = 0; i < panel.childCount; i++)
            {
                Collect(panel.GetChild(i), items);
            }
            // A visible panel is printed even when it holds nothing, as its bracketed name alone.
            sb.Append("[").Append(panel.name).Append("] ").AppendLine(string.Join("  ", items));
        }

        /// <summary>
        /// Walks one subtree depth first, adding one token per control or text: toggles as "(path
        /// on|off)", sliders and min-max sliders in angle brackets, buttons in square brackets,
        /// plain texts in quotes.
        /// </summary>
        private static void Collect(Transform t, List<string> items)
        {
            GameObject go = t.gameObject;
            if (!go.activeInHierarchy)
            {
                return;
            }
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.alpha < 0.01f)
            {
                return;
            }
            // Only whether Blocked gives a reason matters here; the reason text itself is not
            // printed.
            string blocked = Names.Blocked(go) != null ? " (no taps)" : "";
            Toggle toggle = go.GetComponent<Toggle>();
            Slider slider = go.GetComponent<Slider>();
            MinMaxSlider minMax = go.GetComponent<MinMaxSlider>();
            Button button = go.GetComponent<Button>();
            Text text = go.GetComponent<Text>();
            if (toggle != null)
            {
                items.Add("(" + Names.ShortPath(go) + " " + (toggle.isOn ? "on" : "off") + ")" + blocked);
            }
            else if (slider != null)
            {
                items.Add("<" + Names.ShortPath(go) + " " + F(slider.value) + ">" + blocked);
            }
            else if (minMax != null)
            {
                // Handle positions are relative to the slider's centre, so dividing by its width
                // and adding 0.5 maps them to 0..1. Example: width 200 and a handle at x -50 give
                // -0.25 + 0.5 = 0.25.
                float width = ((RectTransform)go.transform).sizeDelta.x;
                float min = minMax.minHandle.transform.localPosition.x / width + 0.5f;
                float max = minMax.maxHandle.transform.localPosition.x / width + 0.5f;
                items.Add("<" + Names.ShortPath(go) + " " + F(min) + ".." + F(max) + ">" + blocked);
                // The min-max slider's children are not walked.
                return;
            }
            else if (button != null)
            {
                string label = "";
                // A button's label is its own Text or else the first Text beneath it; an empty or
                // nearly transparent one gives no label.
                Text inner = text != null ? text : go.GetComponentInChildren<Text>();
                if (inner != null && inner.text.Length > 0 && inner.color.a > 0.01f)
                {
                    label = " \"" + inner.text + "\"";
                }
                items.Add("[" + Names.ShortPath(go) + label + "]" + blocked);
                // Once a Text exists for the button its children are not walked, so the label is
                // not listed again as loose text.
                if (inner != null)
                {
                    return;
                }
            }
            else if (text != null && text.text.Length > 0 && text.color.a > 0.01f)
            {
                items.Add("\"" + text.text + "\"");
            }
            // Toggles, sliders, buttons without any Text and plain texts all continue into their
            // children.
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), items);
            }
        }

        private static string F(float f)
        {
            // Up to two decimals with trailing zeros dropped and a dot as separator whatever the
            // machine's culture: 3.10 prints as "3.1", 2.0 as "2".
            return f.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string V2(Vector2 v)
        {
            return "(" + F(v.x) + ", " + F(v.y) + ")";
        }

        private static string V3(Vector3 v)
        {
            return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
        }

        /// <summary>
        /// Alpha is left out; red, green and blue each become two hex digits.
        /// </summary>
        private static string Hex(Color c)
        {
            return "#" + Byte(c.r) + Byte(c.g) + Byte(c.b);
        }

        private static string Byte(float f)
        {
            // Rounds to the nearest of 0..255 and clamps out-of-range channels. Example: 0.5 * 255
            // + 0.5 = 128, printed "80".
            return ((int)Mathf.Clamp(f * 255f + 0.5f, 0, 255)).ToString("X2");
        }
    }
}
