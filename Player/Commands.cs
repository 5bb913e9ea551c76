// The typed commands: they drive the scene's widgets, keys, axes and mouse, let time run, and print
// what the screen shows. Each runs at least one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Execute splits a typed line into words and Run dispatches on the first one. Widget verbs go
    /// through Widget, which must find exactly one matching component on screen and then applies
    /// the change inside a single frame. Most verbs then let frames run so the game reacts. An
    /// unknown verb, quit, bad input or a widget that isn't found runs no frame.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Set only by the quit verb and read through Game.Over, which ends both the input loop and
        /// any Frames still running; Game.Start sets it back to false.
        /// </summary>
        internal static bool quit;
        /// <summary>
        /// Every number is parsed and printed in this culture, so "0.5" means the same on any
        /// machine.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static void Say(string line) { Host.Output(line); }

        /// <summary>
        /// A blank or all-space line gives no words and does nothing. Parse failures and the toggle
        /// check throw FormatException, and reading a missing word from the argument list throws
        /// ArgumentOutOfRangeException; both become one message and no frame runs.
        /// </summary>
        public static void Execute(string line) {
            List<string> args = Split(line);
            if (args.Count == 0) return;
            try {
                Run(args[0], args.Skip(1).ToList());
            } catch (FormatException) {
                Say("player: cannot read the values of: " + line.Trim());
            } catch (ArgumentOutOfRangeException) {
                Say("player: too few words in: " + line.Trim());
            }
        }

        /// <summary>
        /// Arguments are read by position, so a command with too few words fails at the first
        /// missing index.
        /// </summary>
        static void Run(string verb, List<string> a) {
            switch (verb) {
                case "click":
                    Widget<Button>(a[0], b => { Select(b); b.onClick.Invoke(); });
                    break;
                case "type":
                    // The words after the name are joined with single spaces, so runs of spaces
                    // collapse unless quoted; with no text the field is set to "".
                    string text = a.Count > 1 ? string.Join(" ", a.Skip(1)) : "";
                    Widget<InputField>(a[0], f => {
                        EventSystem.current?.SetSelectedGameObject(f.gameObject);
                        // The stored text, after Validate, is what onEndEdit receives.
                        f.text = f.Validate(text);
                        f.onEndEdit.Invoke(f.text);
                    });
                    break;
                case "toggle":
                    // Only the exact words "on" and "off" are accepted; "On" throws
                    // FormatException.
                    bool on = a[1] == "on";
                    if (!on && a[1] != "off") throw new FormatException();
                    Widget<Toggle>(a[0], t => { Select(t); t.isOn = on; });
                    break;
                case "slide":
                    // Numbers are parsed before the widget search, so a bad value is reported even
                    // when the widget doesn't exist.
                    float v = float.Parse(a[1], Inv);
                    Widget<Slider>(a[0], s => { Select(s); s.value = v; });
                    break;
                case "pick":
                    int index = int.Parse(a[1], Inv);
                    // Dropdown.value is the option's index counted from 0, the number show prints
                    // before "of".
                    Widget<Dropdown>(a[0], d => { Select(d); d.value = index; });
                    break;
                case "color":
                    // Three words are red, green and blue; Color's three-value constructor sets
                    // alpha to 1.
                    Color c = new Color(float.Parse(a[1], Inv), float.Parse(a[2], Inv), float.Parse(a[3], Inv));
                    // The picker's event is raised by hand with the same colour, after
                    // currentColor is set.
                    Widget<HSVPicker>(a[0], p => { p.currentColor = c; p.onValueChanged.Invoke(c); });
                    break;
                case "key":
                    // "LeftControl+S" presses both keys in order, holds them one frame, then
                    // releases them and runs one more frame so the release is seen.
                    KeyCode[] chord = a[0].Split('+').Select(Key).ToArray();
                    foreach (KeyCode k in chord) Host.PressKey(k);
                    Frames(1);
                    foreach (KeyCode k in chord) Host.ReleaseKey(k);
                    Frames(1);
                    break;
                case "hold":
                    KeyCode h = Key(a[0]);
                    Host.PressKey(h);
                    // The key stays down for the seconds given, turned into frames by Count.
                    Frames(Count(a[1]));
                    Host.ReleaseKey(h);
                    Frames(1);
                    break;
                case "axis":
                    Host.SetAxis(a[0], float.Parse(a[1], Inv));
                    Frames(Count(a[2]));
                    // The axis goes back to 0 after its frames, with no further frame.
                    Host.SetAxis(a[0], 0);
                    break;
                case "mouse":
                    Host.SetMousePosition(new Vector3(float.Parse(a[0], Inv), float.Parse(a[1], Inv), 0));
                    if (a.Count > 2) {
                        // An optional third number picks the button counted from Mouse0, so 1
                        // gives Mouse1.
                        KeyCode button = KeyCode.Mouse0 + int.Parse(a[2], Inv);
                        Host.PressKey(button);
                        // a click that hits no widget clears the UI selection
                        Frames(1, () => EventSystem.current?.SetSelectedGameObject(null));
                        Host.ReleaseKey(button);
                    }
                    // Lets the game see the new position, or the release after a click.
                    Frames(1);
                    break;
                case "wait":
                    Frames(Count(a[0]));
                    break;
                case "show":
                    // One frame first, so the printout includes the effect of the last command.
                    Frames(1);
                    Show();
                    break;
                case "objects":
                    Frames(1);
                    Objects(a.Count > 0 ? a[0] : null);
                    break;
                case "quit":
                    // No frame runs; Program's loop stops at its next check of Game.Over.
                    quit = true;
                    break;
                default:
                    Say("player: no such command: " + verb);
                    break;
            }
        }

        /// A widget clicked becomes the selected object, with the pointer over it for that frame.
        static void Select(Component widget) {
            EventSystem.current?.SetSelectedGameObject(widget.gameObject);
            // Frames clears this after each frame, so it holds only for the frame the widget's
            // action runs in.
            Host.PointerOverUI(true);
        }

        static KeyCode Key(string name) {
            // Names are matched case-sensitively. Enum.TryParse also accepts digits, so IsDefined
            // rejects numbers that are not a KeyCode.
            if (!Enum.TryParse(name, out KeyCode k) || !Enum.IsDefined(typeof(KeyCode), k)) throw new FormatException();
            return k;
        }

        static int Count(string seconds) {
            // Seconds divided by the frame step, rounded, at least 1. If the step were 0.02, "0.5"
            // gives 25 frames, while "0" or a negative value gives 1.
            return Math.Max(1, (int)Math.Round(float.Parse(seconds, Inv) / Host.FrameStep));
        }

        /// Runs frames; when one of them loads a scene, one more lets the new scene start.
        static void Frames(int n, Action first = null) {
            // Stops early once Game.Over turns true during the run.
            for (int i = 0; i < n && !Game.Over; i++) {
                int loads = Host.Loads;
                // The action passed in runs only in the first frame.
                Host.Frame(i == 0 ? first : null);
                Host.PointerOverUI(false);
                // A load adds a frame that doesn't count toward n, so the new scene starts before
                // the next command.
                if (Host.Loads != loads) Host.Frame();
            }
        }

        /// <summary>
        /// Words are separated by whitespace. A word starting with a double quote runs to the next
        /// quote, spaces included, and the quotes are dropped. An unclosed quote runs to the end of
        /// the line. Example: type Name "a b" gives type, Name and a b; "" gives an empty word.
        /// </summary>
        static List<string> Split(string line) {
            List<string> words = new List<string>();
            int i = 0;
            while (i < line.Length) {
                if (char.IsWhiteSpace(line[i])) { i++; continue; }
                int end;
                if (line[i] == '"') {
                    end = line.IndexOf('"', i + 1);
                    if (end < 0) end = line.Length;
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                } else {
                    end = i;
                    while (end < line.Length && !char.IsWhiteSpace(line[end])) end++;
                    words.Add(line.Substring(i, end - i));
                    i = end;
                }
            }
            return words;
        }

        // ---- widgets ----

        static bool OnScreen(Component c) {
            // On screen means active and with no disabled Canvas on the widget or any ancestor.
            if (!c.gameObject.activeInHierarchy) return false;
            for (Transform t = c.transform; t != null; t = t.parent) {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
            }
            return true;
        }

        static bool Under(Component c, string parent) {
            if (parent == null) return true;
            // Any ancestor counts, not only the direct parent, and the widget's own name is not
            // checked.
            for (Transform t = c.transform.parent; t != null; t = t.parent)
                if (t.name == parent) return true;
            return false;
        }

        /// NAME is an object name, Parent/Name, or the label a widget shows; NAME#N picks the Nth in
        /// screen order (as show lists them).
        static void Widget<T>(string name, Action<T> act) where T : Component {
            int pick = 0, hash = name.LastIndexOf('#');
            // "OK#2" becomes name OK with pick 2. A '#' at the start or a non-number after it
            // leaves the name whole.
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out pick)) name = name.Substring(0, hash);
            int slash = name.LastIndexOf('/');
            // "Menu/OK" gives parent Menu and leaf OK; the parent part is compared with one
            // ancestor's name at a time.
            string parent = slash < 0 ? null : name.Substring(0, slash), leaf = name.Substring(slash + 1);
            // Starts from root objects and collects in hierarchy order, the screen order that show
            // prints.
            List<T> all = Host.SceneObjects().Where(go => go.transform.parent == null)
                .SelectMany(go => go.GetComponentsInChildren<T>()).Where(w => OnScreen(w) && Under(w, parent)).ToList();
            List<T> found = all.Where(w => w.name == leaf).ToList();
            // Labels are tried only when no object has the exact name; a Text anywhere under the
            // widget, or on it, can match.
            if (found.Count == 0) found = all.Where(w => w.GetComponentsInChildren<Text>().Any(t => t.text == leaf)).ToList();
            // The pick applies to the matches in order; one past the end leaves none, reported as
            // not on screen.
            if (pick > 0) found = found.Skip(pick - 1).Take(1).ToList();
            if (found.Count == 0) { Say("player: no " + typeof(T).Name + " " + name + " on screen"); return; }
            // Ambiguous names do nothing, so a command never acts on a guessed widget.
            if (found.Count > 1) { Say("player: " + found.Count + " named " + name + " on screen; say Parent/" + name); return; }
            T widget = found[0];
            if (widget is Selectable s && !s.interactable) { Say("player: " + name + " is not interactable"); return; }
            Frames(1, () => act(widget));
        }

        // ---- show ----

        static void Show() {
            Say("scene " + Host.SceneName);
            // Every on-screen Canvas is listed as its own block, nested canvases included,
            // followed by GUI labels and non-empty 3D texts.
            foreach (Canvas canvas in Host.SceneObjects().Select(go => go.GetComponent<Canvas>()).Where(c => c != null && OnScreen(c)))
                ShowCanvas(canvas);
            foreach (string label in Host.GuiTexts()) Say("gui: " + label);
            foreach (GameObject go in Host.SceneObjects()) {
                TextMesh tm = go.GetComponent<TextMesh>();
                if (tm != null && tm.text.Length > 0) Say("3d text " + go.name + ": " + tm.text);
            }
        }

        static void ShowCanvas(Canvas canvas) {
            Say("[" + canvas.name + "]");
            foreach (Transform child in canvas.transform) ShowWidget(child, "  ");
        }

        static void ShowWidget(Transform t, string indent) {
            GameObject go = t.gameObject;
            // An inactive object hides its whole subtree.
            if (!go.activeInHierarchy) return;
            Canvas canvas = go.GetComponent<Canvas>();
            if (canvas != null) return; // printed on its own
            string off = go.GetComponent<Selectable>() is Selectable s && !s.interactable ? " [off]" : "";
            string labels = string.Join(" | ", go.GetComponentsInChildren<Text>().Select(x => x.text).Where(x => x.Length > 0));
            // Widget kinds are checked in this order and the first match prints one line and stops
            // the descent, so a button's label appears only in quotes, e.g. button ButtonSave
            // "Save" [off]. A bare Text prints and still descends, and plain containers print
            // nothing but descend.
            if (go.GetComponent<Button>() != null) { Say(indent + "button " + go.name + (labels.Length > 0 ? " \"" + labels + "\"" : "") + off); return; }
            if (go.GetComponent<InputField>() is InputField f) { Say(indent + "input " + go.name + ": \"" + f.text + "\"" + off); return; }
            if (go.GetComponent<Toggle>() is Toggle tg) { Say(indent + "toggle " + go.name + ": " + (tg.isOn ? "on" : "off") + off); return; }
            if (go.GetComponent<Slider>() is Slider sl) { Say(indent + "slider " + go.name + ": " + sl.value.ToString(Inv) + off); return; }
            if (go.GetComponent<Dropdown>() is Dropdown d) {
                Say(indent + "dropdown " + go.name + ": " + d.value + " of [" + string.Join(", ", d.options.Select(o => o.text)) + "]" + off);
                return;
            }
            if (go.GetComponent<HSVPicker>() is HSVPicker p) { Say(indent + "color " + go.name + ": " + p.currentColor); return; }
            if (go.GetComponent<Text>() is Text text && text.text.Length > 0) Say(indent + "text " + go.name + ": " + text.text);
            foreach (Transform child in t) ShowWidget(child, indent + "  ");
        }

        static void Objects(string tag) {
            Camera cam = Camera.main;
            foreach (GameObject go in Host.SceneObjects()) {
                // UI objects, those with a RectTransform, are left out; the tag filter compares
                // exactly.
                if (go.transform is RectTransform || (tag != null && go.tag != tag)) continue;
                string line = go.name + " [" + go.tag + "] at " + go.transform.position + " rot " + go.transform.eulerAngles;
                if (cam != null) {
                    Vector3 s = cam.WorldToScreenPoint(go.transform.position);
                    // Screen coordinates are added only when the point is in front of the camera
                    // and inside the window, rounded to whole pixels to match the mouse command.
                    if (s.z > 0 && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height)
                        line += " screen " + Math.Round(s.x).ToString(Inv) + " " + Math.Round(s.y).ToString(Inv);
                }
                Say(line);
            }
        }
    }
}
