/*
 * Runs the game from typed commands in place of an engine loop. RegisterScenes binds the four
 * scene names to their builders. Load, Execute and Quit each run their work inside Capture, which
 * swaps Console.Out for a Tee, so every line written is collected and returned, and also echoed
 * when Echo is set. Run splits a command into words and dispatches it. Input commands set Input
 * state and step frames through EngineHost, while flight commands fly the plane up to the next
 * obstacle and send it a trigger. Touch, Lift and Swipe share the held-finger fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Weltavex;

namespace Fly
{
    /// <summary>
    /// Does the engine's part for the game: loads the scenes built in code, steps frames and feeds
    /// the player's input, one typed command at a time. Whatever a command prints (its own lines
    /// and the game's logs) is returned, and also written out at once when Echo is set.
    /// </summary>
    public partial class Host
    {
        /// <summary>
        /// The names Load accepts. RegisterScenes registers the same four, so the two lists must
        /// change together.
        /// </summary>
        public static readonly string[] Scenes = { "Splash", "Fly", "Runner", "Test" };

        /// <summary>
        /// Write what is printed to the console as it happens (the program does; tests need not).
        /// </summary>
        public bool Echo;

        /// <summary>
        /// Swipe length in pixels, covered in SwipeFrames equal steps: 75 pixels per frame at 300
        /// and 4.
        /// </summary>
        private const float SwipeDistance = 300f;
        private const int SwipeFrames = 4;
        /// <summary>
        /// Seconds of unscaled time FlyToNext waits for an obstacle before it gives up.
        /// </summary>
        private const float FlyLimit = 30f;

        /// <summary>
        /// Buffer for the command now running. Capture swaps in a new one and restores the previous
        /// one, so a nested capture returns only its own text.
        /// </summary>
        private StringBuilder _out;
        /// <summary>
        /// True from the first touch command until lift. While it is set, the down points and last
        /// positions below describe two fingers on the screen.
        /// </summary>
        private bool _touchHeld;
        private Vector2 _touchDown0;
        private Vector2 _touchDown1;
        private Vector2 _touchPos0;
        private Vector2 _touchPos1;
        /// <summary>
        /// The on-screen stick under finger 0 when it went down, or null. It receives that finger's
        /// drags and its release.
        /// </summary>
        private WTouchStick _stick;
        /// <summary>
        /// Set by the first quit, so any later Quit or quit command does nothing.
        /// </summary>
        private bool _quit;

        public static void RegisterScenes()
        {
            Register("Splash", SplashScene.Build);
            Register("Fly", FlyScene.Build);
            Register("Runner", RunnerScene.Build);
            Register("Test", TestScene.Build);
        }

        /// <summary>
        /// A scene's roots are activated once it is built, all its fields set.
        /// </summary>
        private static void Register(string name, Action build)
        {
            EngineHost.RegisterScene(name, () =>
            {
                // The builder runs to the end before ActivateRoots, so every field is set before
                // the roots become active.
                build();
                Kit.ActivateRoots();
            });
        }

        public Host(bool mobile)
        {
            // Set before any scene loads, so both Swipe and the game read the chosen platform.
            Application.isMobilePlatform = mobile;
        }

        public bool QuitRequested
        {
            get { return EngineHost.QuitRequested; }
        }

        /// <summary>
        /// Loads a scene (Splash, Fly, Runner or Test) and returns what its start printed.
        /// </summary>
        public string Load(string scene)
        {
            return Capture(() =>
            {
                // An unknown name loads nothing and prints the list. For example, Load("Menu")
                // returns "no scene Menu (scenes: Splash, Fly, Runner, Test)".
                if (Array.IndexOf(Scenes, scene) < 0)
                {
                    Print("no scene " + scene + " (scenes: " + string.Join(", ", Scenes) + ")");
                    return;
                }
                EngineHost.LoadScene(scene);
            });
        }

        /// <summary>
        /// Carries out one command and returns what it printed. A command that cannot be carried
        /// out returns one line saying why.
        /// </summary>
        public string Execute(string commandLine)
        {
            // Trimmed here so that Run's blank and # checks, and its first word, see the line
            // without surrounding spaces.
            return Capture(() => Run(commandLine.Trim()));
        }

        /// <summary>
        /// The player leaves the game: it goes to the background (the game saves its distance
        /// then), and the application quits, saving PlayerPrefs.
        /// </summary>
        public string Quit()
        {
            return Capture(QuitApplication);
        }

        private void QuitApplication()
        {
            if (_quit)
            {
                return;
            }
            _quit = true;
            // Pause is sent first, so the game's pause handling runs in both branches below.
            EngineHost.SendApplicationPause(true);
            if (EngineHost.QuitRequested)
            {
                // The game quit itself; the prefs written on the way out are saved as well.
                PlayerPrefs.Save();
            }
            else
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Saves the outer buffer and Console.Out, routes output through a Tee into a fresh buffer,
        /// runs the action, then puts both back. An exception becomes one error line in the same
        /// buffer, because Console.Out is restored only in finally, after catch has printed. The
        /// text comes back even after an error.
        /// </summary>
        private string Capture(Action action)
        {
            StringBuilder outer = _out;
            _out = new StringBuilder();
            TextWriter console = Console.Out;
            Console.SetOut(new Tee(this, console));
            try
            {
                action();
            }
            catch (Exception e)
            {
                Print("error: " + e.GetType().Name + ": " + e.Message + Where(e));
            }
            finally
            {
                Console.SetOut(console);
            }
            string text = _out.ToString();
            _out = outer;
            return text;
        }

        private static string Where(Exception e)
        {
            // Names the method at the top frame of the exception's trace, for example " (in
            // Host.Run)". It gives an empty string when there are no frames or that frame has no
            // method.
            System.Diagnostics.StackFrame[] frames = new System.Diagnostics.StackTrace(e).GetFrames();
            if (frames.Length == 0 || frames[0].GetMethod() == null)
            {
                return "";
            }
            System.Reflection.MethodBase m = frames[0].GetMethod();
            return " (in " + (m.DeclaringType != null ? m.DeclaringType.Name + "." : "") + m.Name + ")";
        }

        private void Print(string line)
        {
            // Written through Console.Out, not straight into _out, so it is captured and echoed
            // exactly as the game's own logs are.
            Console.Out.WriteLine(line);
        }

        private void Run(string line)
        {
            // Blank lines and lines that start with # are skipped and print nothing.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return;
            }
            // A null separator splits on any whitespace, and empty entries are dropped, so "wait
            // 2" gives two words.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string command = words[0].ToLowerInvariant();
            // rest keeps the spacing inside the name, so click can take a name of several words.
            // It works because the trimmed line begins with words[0].
            string rest = line.Substring(words[0].Length).Trim();
            switch (command)
            {
                case "wait":
                    float seconds;
                    // Takes exactly one non-negative number, parsed in the invariant culture.
                    // "wait 2" passes 2 to EngineHost.Run; "wait", "wait -1" and "wait x" print
                    // the usage.
                    if (words.Length != 2 || !TryNumber(words[1], out seconds) || seconds < 0)
                    {
                        Print("wait needs seconds, e.g. wait 2");
                        return;
                    }
                    EngineHost.Run(seconds);
                    break;
                case "click":
                    Click(rest);
                    break;
                case "toggle":
                    ToggleCommand(words);
                    break;
                case "slide":
                    Slide(words);
                    break;
                case "axis":
                    float h, v;
                    if (!TryNumbers(words, out h, out v))
                    {
                        Print("axis needs the horizontal and vertical values, e.g. axis 0.5 -1");
                        return;
                    }
                    // The axes are only set and no frame is stepped, so the next command that
                    // steps is the first to see them.
                    Input.SetAxis("Horizontal", h);
                    Input.SetAxis("Vertical", v);
                    break;
                case "key":
                    KeyCommand(words);
                    break;
                case "swipe":
                    Swipe(words);
                    break;
                case "touch":
                    Touch(words);
                    break;
                case "lift":
                    Lift();
                    break;
                case "tilt":
                    float x, z;
                    if (!TryNumbers(words, out x, out z))
                    {
                        Print("tilt needs the X and Z angles in degrees, e.g. tilt 10 -5");
                        return;
                    }
                    // Yaw is held at 0. "tilt 10 -5" sets the attitude to Euler(10, 0, -5), and no
                    // frame is stepped.
                    Input.gyro.attitude = Quaternion.Euler(x, 0, z);
                    break;
                case "pass":
                    int count = 1;
                    // With no argument the count is one. A second word must be an integer of at
                    // least 1, and a third word is refused.
                    if (words.Length > 2 || (words.Length == 2 && (!int.TryParse(words[1], out count) || count < 1)))
                    {
                        Print("pass takes a count of obstacles, e.g. pass 3");
                        return;
                    }
                    Pass(count);
                    break;
                case "crash":
                    Crash();
                    break;
                case "wall":
                    Wall();
                    break;
                case "background":
                    if (words.Length != 2 || (words[1] != "on" && words[1] != "off"))
                    {
                        Print("background needs on or off");
                        return;
                    }
                    // on sends pause true and off sends pause false. Unlike quit, this can be
                    // repeated.
                    EngineHost.SendApplicationPause(words[1] == "on");
                    break;
                case "show":
                    Print(ShowText());
                    break;
                case "quit":
                    QuitApplication();
                    break;
                default:
                    Print("unknown command " + words[0] + " (wait, click, toggle, slide, axis, key, swipe, touch, lift, "
                          + "tilt, pass, crash, wall, background, show, quit)");
                    break;
            }
        }

        private static bool TryNumber(string s, out float value)
        {
            // The invariant culture makes "0.5" one half on every system, including those whose
            // own decimal separator is a comma.
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// A command followed by exactly two numbers.
        /// </summary>
        private static bool TryNumbers(string[] words, out float a, out float b)
        {
            // The outs are set first because the && chain can return before either TryNumber
            // assigns them.
            a = 0;
            b = 0;
            return words.Length == 3 && TryNumber(words[1], out a) && TryNumber(words[2], out b);
        }

        // ---- taps ----

        private void Click(string name)
        {
            if (name.Length == 0)
            {
                Print("click needs a button's name");
                return;
            }
            Selectable target = FindControl(name, typeof(Button), typeof(Toggle));
            if (target == null)
            {
                return;
            }
            Press(target, true, new PointerEventData());
            target.Tap();
            Press(target, false, new PointerEventData());
            Toggle toggle = target as Toggle;
            if (toggle != null)
            {
                Print(target.name + " is " + (toggle.isOn ? "on" : "off"));
            }
        }

        /// <summary>
        /// A trailing on or off gives the wanted state, which is on by default, and the words
        /// between form the name. "toggle Sound off" names Sound and wants off. "toggle off" alone
        /// leaves end at 2, so off is taken as the name.
        /// </summary>
        private void ToggleCommand(string[] words)
        {
            bool on = true;
            int end = words.Length;
            if (end > 2 && (words[end - 1] == "off" || words[end - 1] == "on"))
            {
                on = words[end - 1] == "on";
                end--;
            }
            if (end < 2)
            {
                Print("toggle needs a toggle's name, and off to turn it off");
                return;
            }
            string name = string.Join(" ", words, 1, end - 1);
            Toggle toggle = (Toggle)FindControl(name, typeof(Toggle));
            if (toggle == null)
            {
                return;
            }
            if (toggle.isOn == on)
            {
                Print(toggle.name + " is already " + (on ? "on" : "off"));
                return;
            }
            // One tap is tried. If the toggle does not reach the wanted state, that is printed
            // rather than tried again.
            toggle.Tap();
            if (toggle.isOn != on)
            {
                Print(toggle.name + " stays " + (toggle.isOn ? "on" : "off"));
            }
        }

        /// <summary>
        /// The four-word form drags a min-max slider's handle. Otherwise exactly three words set a
        /// plain slider's value directly, with no pointer events. A four-word line whose third word
        /// is neither min nor max falls through to the usage line.
        /// </summary>
        private void Slide(string[] words)
        {
            float value;
            if (words.Length == 4 && (words[2] == "min" || words[2] == "max") && TryNumber(words[3], out value))
            {
                MinMaxSlider minMax = FindMinMax(words[1]);
                if (minMax == null)
                {
                    return;
                }
                DragHandle(minMax, words[2] == "min" ? minMax.minHandle : minMax.maxHandle, value);
                return;
            }
            if (words.Length != 3 || !TryNumber(words[2], out value))
            {
                Print("slide needs a slider and a value (slide NAME V), or a min-max slider's handle (slide NAME min|max V)");
                return;
            }
            Slider slider = (Slider)FindControl(words[1], typeof(Slider));
            if (slider != null)
            {
                // Unity's Slider setter clamps the value to the slider's range and raises
                // onValueChanged when it changes.
                slider.value = value;
            }
        }

        /// <summary>
        /// Returns the first matched object that carries a MinMaxSlider. If that one is blocked, it
        /// stops there with the reason and does not try later matches.
        /// </summary>
        private MinMaxSlider FindMinMax(string name)
        {
            List<GameObject> found = Names.Match(name);
            foreach (GameObject go in found)
            {
                MinMaxSlider s = go.GetComponent<MinMaxSlider>();
                if (s != null)
                {
                    string why = Names.Blocked(go);
                    if (why != null)
                    {
                        Print("cannot slide " + name + ": " + why);
                        return null;
                    }
                    return s;
                }
            }
            Print("no min-max slider named " + name);
            return null;
        }

        /// <summary>
        /// Drags the handle to the screen point over value (0..1) of the slider's width, as the
        /// pointer would.
        /// </summary>
        private void DragHandle(MinMaxSlider slider, MinMaxSliderHandle handle, float value)
        {
            // Value 0 maps to half the width left of the local origin and 1 to half the width
            // right of it. For example, width 200 and value 0.75 give local x 50, and
            // TransformPoint turns that into the world point used as the pointer position.
            RectTransform rt = (RectTransform)slider.transform;
            Vector3 world = rt.TransformPoint(new Vector3((value - 0.5f) * rt.sizeDelta.x, 0, 0));
            PointerEventData data = new PointerEventData();
            data.position = new Vector2(world.x, world.y);
            handle.OnDrag(data);
        }

        /// <summary>
        /// The control of one of the given types that NAME names and a tap can reach; otherwise
        /// prints why and returns null.
        /// </summary>
        private Selectable FindControl(string name, params Type[] types)
        {
            // Objects matched by name come first. Objects found by label are used only when none
            // of the named ones is reachable.
            List<Selectable> named = new List<Selectable>();
            foreach (GameObject go in Names.Match(name))
            {
                AddControl(named, go, types);
            }
            List<Selectable> labelled = new List<Selectable>();
            foreach (GameObject go in Names.Labelled(name))
            {
                AddControl(labelled, go, types);
            }
            Selectable found = Reachable(named);
            if (found == null)
            {
                found = Reachable(labelled);
            }
            if (found != null)
            {
                return found;
            }
            // The message reports the named list if it has any entries, else the labelled one. An
            // empty list prints with the first type, such as "no button named Play". Otherwise up
            // to three blocked reasons are listed, each prefixed with its path when there are
            // several.
            List<Selectable> all = named.Count > 0 ? named : labelled;
            if (all.Count == 0)
            {
                Print("no " + types[0].Name.ToLowerInvariant() + " named " + name);
            }
            else
            {
                List<string> reasons = new List<string>();
                foreach (Selectable s in all)
                {
                    if (reasons.Count < 3)
                    {
                        reasons.Add(all.Count > 1 ? Names.ShortPath(s.gameObject) + ": " + Names.Blocked(s.gameObject) : Names.Blocked(s.gameObject));
                    }
                }
                Print("cannot reach " + name + ": " + string.Join("; ", reasons));
            }
            return null;
        }

        /// <summary>
        /// Adds at most one component per object: the first of the given types it finds, in order.
        /// An object with both a Button and a Toggle therefore counts as a button.
        /// </summary>
        private static void AddControl(List<Selectable> list, GameObject go, Type[] types)
        {
            foreach (Type t in types)
            {
                Selectable s = (Selectable)go.GetComponent(t);
                if (s != null)
                {
                    list.Add(s);
                    return;
                }
            }
        }

        /// <summary>
        /// Of several reachable, the one drawn last, on top, takes the tap.
        /// </summary>
        private static Selectable Reachable(List<Selectable> list)
        {
            Selectable best = null;
            foreach (Selectable s in list)
            {
                // Blocked objects are skipped. Because the comparison is strict, equal draw orders
                // keep the earlier entry.
                if (Names.Blocked(s.gameObject) == null
                    && (best == null || Names.DrawOrder(s.gameObject) > Names.DrawOrder(best.gameObject)))
                {
                    best = s;
                }
            }
            return best;
        }

        private void KeyCommand(string[] words)
        {
            KeyCode key;
            // The key name is matched case-insensitively, so "key escape" works as well as "key
            // Escape".
            if (words.Length != 2 || !Enum.TryParse(words[1], true, out key))
            {
                Print("key needs a key's name, e.g. key Escape");
                return;
            }
            Input.PressKey(key);
            // One frame is stepped right after the press, so a script that polls this key sees it
            // before the command returns.
            EngineHost.Step();
        }

        // ---- fingers ----

        /// <summary>
        /// One finger (the mouse off mobile) goes down mid-screen, moves SwipeDistance pixels over
        /// a few frames and lifts.
        /// </summary>
        private void Swipe(string[] words)
        {
            // Steps SwipeFrames+2 frames, then one more. Frame 0 is Began at the screen centre.
            // Frames 1 to 4 are Moved at 75, 150, 225 and 300 pixels. Frame 5 is Ended at 300,
            // since Min caps the distance. Off mobile the mouse button is held on every frame but
            // the last.
            Vector2 dir;
            switch (words.Length == 2 ? words[1] : "")
            {
                case "left": dir = Vector2.left; break;
                case "right": dir = Vector2.right; break;
                case "up": dir = Vector2.up; break;
                case "down": dir = Vector2.down; break;
                default:
                    Print("swipe needs left, right, up or down");
                    return;
            }
            // Refused while fingers from touch are held; lift clears that state.
            if (_touchHeld)
            {
                Print("cannot swipe while two fingers are held (lift first)");
                return;
            }
            Vector2 start = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            bool touch = Application.isMobilePlatform;
            for (int i = 0; i <= SwipeFrames + 1; i++)
            {
                Vector2 pos = start + dir * SwipeDistance * Mathf.Min(i, SwipeFrames) / SwipeFrames;
                TouchPhase phase = i == 0 ? TouchPhase.Began : (i > SwipeFrames ? TouchPhase.Ended : TouchPhase.Moved);
                if (touch)
                {
                    Input.SetTouches(Finger(0, pos, phase));
                }
                else
                {
                    Input.SetMouse(pos, phase != TouchPhase.Ended);
                }
                EngineHost.Step();
            }
            if (touch)
            {
                // Empties the touch list after the Ended frame, so no finger is left over for the
                // final step.
                Input.SetTouches();
            }
            EngineHost.Step();
        }

        private static UnityEngine.Touch Finger(int id, Vector2 pos, TouchPhase phase)
        {
            UnityEngine.Touch t = new UnityEngine.Touch();
            t.fingerId = id;
            t.position = pos;
            t.phase = phase;
            return t;
        }

        /// <summary>
        /// Two fingers, one near each side, go down (when not yet held) and move to y0 and y1 pixels
        /// above where they went down, then hold still. A finger that lands on an on-screen stick
        /// drives it, as the event system would.
        /// </summary>
        private void Touch(string[] words)
        {
            // With a 1000×800 screen, "touch 100 -50" puts the fingers down at (100, 320) and
            // (900, 320), then moves them to (100, 420) and (900, 270). A later touch measures
            // from the same down points, not from the last positions.
            float y0, y1;
            if (!TryNumbers(words, out y0, out y1))
            {
                Print("touch needs two heights in pixels, e.g. touch 100 -50");
                return;
            }
            if (!_touchHeld)
            {
                _touchDown0 = new Vector2(Screen.width * 0.1f, Screen.height * 0.4f);
                _touchDown1 = new Vector2(Screen.width * 0.9f, Screen.height * 0.4f);
                Input.SetTouches(Finger(0, _touchDown0, TouchPhase.Began),
                    Finger(1, _touchDown1, TouchPhase.Began));
                // Only finger 0 is tested against sticks, so finger 1 never drives one.
                _stick = StickUnder(_touchDown0);
                if (_stick != null)
                {
                    _stick.OnPointerDown(Pointer(_touchDown0));
                    Press(_stick, true, Pointer(_touchDown0));
                }
                _touchHeld = true;
                // Began gets a frame of its own before the move.
                EngineHost.Step();
            }
            Vector2 to0 = _touchDown0 + new Vector2(0, y0);
            Vector2 to1 = _touchDown1 + new Vector2(0, y1);
            Input.SetTouches(Finger(0, to0, TouchPhase.Moved), Finger(1, to1, TouchPhase.Moved));
            _touchPos0 = to0;
            _touchPos1 = to1;
            if (_stick != null)
            {
                _stick.OnDrag(Pointer(to0));
            }
            EngineHost.Step();
            // Set without a step after the Moved frame, so the next step sees the fingers held
            // still.
            Input.SetTouches(Finger(0, to0, TouchPhase.Stationary), Finger(1, to1, TouchPhase.Stationary));
        }

        // A KUGUIButton on the control hears the finger go down or up, as the event system would tell it.
        private static void Press(Component control, bool down, PointerEventData data)
        {
            KUGUIButton press = control.GetComponent<KUGUIButton>();
            if (press == null)
            {
                return;
            }
            if (down)
            {
                press.OnPointerDown(data);
            }
            else
            {
                press.OnPointerUp(data);
            }
        }

        private void Lift()
        {
            if (!_touchHeld)
            {
                Print("no fingers are down");
                return;
            }
            Input.SetTouches(Finger(0, _touchPos0, TouchPhase.Ended), Finger(1, _touchPos1, TouchPhase.Ended));
            if (_stick != null)
            {
                _stick.OnPointerUp(Pointer(_touchPos0));
                Press(_stick, false, Pointer(_touchPos0));
                _stick = null;
            }
            _touchHeld = false;
            EngineHost.Step();
            Input.SetTouches();
            EngineHost.Step();
        }

        private static PointerEventData Pointer(Vector2 pos)
        {
            PointerEventData data = new PointerEventData();
            data.position = pos;
            return data;
        }

        /// <summary>
        /// An on-screen stick that a tap at this point reaches: active, not blocked, and within its
        /// radius of the point.
        /// </summary>
        private static WTouchStick StickUnder(Vector2 point)
        {
            // The distance is taken from the point to the stick's world x and y. The first match
            // in SceneObjects order wins.
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                WTouchStick stick = go.GetComponent<WTouchStick>();
                if (stick != null && stick.isActiveAndEnabled && Names.Blocked(go) == null
                    && Vector2.Distance(point, new Vector2(go.transform.position.x, go.transform.position.y)) <= stick.radius)
                {
                    return stick;
                }
            }
            return null;
        }

        // ---- flight ----

        private bool InRound(string what)
        {
            // Needs both the PlaneController and GameManager instances and the Gaming status. Each
            // failure prints a line naming the action passed in, such as "cannot pass: no plane in
            // this scene".
            if (PlaneController.Instance == null || GameManager.Instance == null)
            {
                Print("cannot " + what + ": no plane in this scene");
                return false;
            }
            if (GameManager.CurrStatus != GameManager.GameStatusEnum.Gaming)
            {
                Print("cannot " + what + ": no round is on (" + GameManager.CurrStatus + ")");
                return false;
            }
            return true;
        }

        private void Pass(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Checked again on every loop, so a pass that ends the round stops the remaining
                // ones with a message.
                if (!InRound("pass"))
                {
                    return;
                }
                PlaneCollision target = FlyToNext();
                if (target == null)
                {
                    return;
                }
                // The opening is the child named Channel. The plane is turned to the obstacle's z
                // angle and placed at the channel. For example, an obstacle rolled 45° gives the
                // plane the rotation (0, 0, 45).
                Transform channel = Names.FindChild(target.transform, "Channel");
                Collider opening = channel != null ? channel.GetComponent<Collider>() : null;
                if (opening == null)
                {
                    Print("cannot pass: " + Names.TypeName(target) + " has no Channel trigger");
                    return;
                }
                PlaneController.Instance.transform.rotation = Quaternion.Euler(0, 0, target.transform.eulerAngles.z);
                string at = HitAt(channel.position, opening);
                Print("passed " + Names.TypeName(target) + at + ", score " + GameManager.Score);
            }
        }

        private void Crash()
        {
            if (!InRound("crash"))
            {
                return;
            }
            PlaneCollision target = FlyToNext();
            if (target == null)
            {
                return;
            }
            Collider body = null;
            // The body is the first enabled collider not named Channel, searching the obstacle and
            // its children in GetComponentsInChildren order.
            foreach (Collider c in target.GetComponentsInChildren<Collider>())
            {
                if (c.name != "Channel" && c.enabled)
                {
                    body = c;
                    break;
                }
            }
            if (body == null)
            {
                Print("cannot crash: " + Names.TypeName(target) + " has no body collider");
                return;
            }
            string at = HitAt(body.transform.position, body);
            Print("crashed into " + Names.TypeName(target) + at);
        }

        private void Wall()
        {
            if (!InRound("touch the wall"))
            {
                return;
            }
            GameObject wallGo = GameObject.Find("Wall");
            Collider wall = wallGo == null ? null : wallGo.GetComponent<Collider>();
            if (wall == null)
            {
                Print("cannot touch the wall: no Wall in this scene");
                return;
            }
            // The plane goes 6 units up at its own depth, and a trigger with the wall is sent; the
            // wall's own position is not used.
            string at = HitAt(new Vector3(0, 6, PlaneController.Instance.transform.position.z), wall);
            Print("touched the wall" + at);
        }

        /// <summary>
        /// Puts the plane at position, where it meets the collider; returns where it is then, as
        /// " at z 12.3".
        /// </summary>
        private static string HitAt(Vector3 position, Collider c)
        {
            // Moves the plane, sends it one trigger enter with the collider, and reads z
            // afterwards, so the result shows any move the trigger handlers made.
            Transform plane = PlaneController.Instance.transform;
            plane.position = position;
            EngineHost.SendTriggerEnter(plane.gameObject, c);
            return " at z " + plane.position.z.ToString("F1", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Flies on (frames pass) until the next live obstacle ahead is within a frame's flight;
        /// null, with a line saying why, if none comes or the round stops.
        /// </summary>
        private PlaneCollision FlyToNext()
        {
            // Each loop checks status and pause, then compares the gap to the next obstacle with
            // step, which is gameZSpeed/30×1.5; a speed of 20 gives a window of 1.0. Time is
            // measured with Time.unscaledTime, which Time.timeScale does not affect.
            float startTime = Time.unscaledTime;
            while (true)
            {
                if (GameManager.CurrStatus != GameManager.GameStatusEnum.Gaming)
                {
                    Print("the round ended on the way (" + GameManager.CurrStatus + ")");
                    return null;
                }
                if (GameManager.Pause)
                {
                    Print("cannot fly on: the game is paused");
                    return null;
                }
                float planeZ = PlaneController.Instance.transform.position.z;
                PlaneCollision next = NextObstacle(planeZ);
                float step = PlaneController.Instance.gameZSpeed / 30f * 1.5f;
                if (next != null && next.transform.position.z - planeZ <= step)
                {
                    return next;
                }
                if (Time.unscaledTime - startTime > FlyLimit)
                {
                    Print("no obstacle came within " + FlyLimit + " s");
                    return null;
                }
                EngineHost.Step();
            }
        }

        private static PlaneCollision NextObstacle(float planeZ)
        {
            // Picks the nearest live, active obstacle strictly ahead of the plane. The 0.01 margin
            // keeps an obstacle at the plane's own depth from being chosen.
            PlaneCollision best = null;
            foreach (PlaneCollision c in CollisionSpawner.spawnList)
            {
                if (c != null && c.activeFlag && c.gameObject.activeInHierarchy && c.transform.position.z > planeZ + 0.01f
                    && (best == null || c.transform.position.z < best.transform.position.z))
                {
                    best = c;
                }
            }
            return best;
        }

        /// <summary>
        /// Writes through to the console when echoing, and keeps every line for the command's result.
        /// </summary>
        private class Tee : TextWriter
        {
            /// <summary>
            /// _host is read on every write, so output goes to whichever buffer Capture has in
            /// place and follows the Echo flag at that moment.
            /// </summary>
            private readonly Host _host;
            private readonly TextWriter _inner;

            public Tee(Host host, TextWriter inner)
            {
                _host = host;
                _inner = inner;
            }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }

            /// <summary>
            /// Only Write(char) and Write(string) are overridden. TextWriter routes its other
            /// writes, WriteLine included, into these.
            /// </summary>
            public override void Write(char value)
            {
                _host._out.Append(value);
                if (_host.Echo)
                {
                    _inner.Write(value);
                }
            }

            public override void Write(string value)
            {
                _host._out.Append(value);
                if (_host.Echo)
                {
                    _inner.Write(value);
                }
            }

            public override void Flush()
            {
                // Only the console is flushed; the buffer needs no flushing.
                _inner.Flush();
            }
        }
    }
}
