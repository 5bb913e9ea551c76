// Builds widgets in code, as a scene would hold them: a canvas with named children.
// A spec is "kind Name": button, text, input, toggle, slider, dropdown, list (a VerticalLayoutGroup),
// rawimage, scrollbar, panel (an empty object).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Ui
    {
        public static GameObject Node(string name, Transform parent, params Type[] components) {
            Type[] all = new Type[components.Length + 1];
            all[0] = typeof(RectTransform);
            components.CopyTo(all, 1);
            GameObject go = new GameObject(name, all);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// A canvas (enabled or not) holding the widgets the specs name, in order.
        public static Canvas Canvas(string name, Transform parent, bool enabled, params string[] specs) {
            Canvas canvas = Node(name, parent, typeof(Canvas)).GetComponent<Canvas>();
            canvas.enabled = enabled;
            Add(canvas.transform, specs);
            return canvas;
        }

        public static void Add(Transform parent, params string[] specs) {
            foreach (string spec in specs) {
                string[] kv = spec.Split(' ', 2);
                Widget(kv[0], kv[1], parent);
            }
        }

        public static GameObject Widget(string kind, string name, Transform parent) {
            switch (kind) {
                case "button": return Button(name, parent).gameObject;
                case "text": return Text(name, parent, "").gameObject;
                case "input": return Node(name, parent, typeof(InputField));
                case "toggle": return Node(name, parent, typeof(Toggle));
                case "slider": return Node(name, parent, typeof(Slider));
                case "dropdown": return Node(name, parent, typeof(Dropdown));
                case "scrollbar": return Node(name, parent, typeof(Scrollbar));
                case "list": return Node(name, parent, typeof(VerticalLayoutGroup));
                case "rawimage": return Node(name, parent, typeof(RawImage));
                case "panel": return Node(name, parent);
                default: throw new ArgumentException("no widget kind " + kind);
            }
        }

        /// A button with a child Text labelled as its name says ("ButtonSave" reads "Save").
        public static Button Button(string name, Transform parent) {
            Button b = Node(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            Text("Text", b.transform, name.StartsWith("Button") && name.Length > 6 ? name.Substring(6) : name);
            return b;
        }

        public static Text Text(string name, Transform parent, string text) {
            Text t = Node(name, parent, typeof(Text)).GetComponent<Text>();
            t.text = text;
            return t;
        }

        public static T Find<T>(Component root, string name) where T : Component {
            foreach (T c in root.GetComponentsInChildren<T>(true))
                if (c.name == name) return c;
            throw new ArgumentException("no " + typeof(T).Name + " " + name + " under " + root.name);
        }

        /// A button template (not in the scene) whose children are Texts of the given names.
        public static Button ButtonTemplate(string name, params string[] texts) {
            Button b = Node(name, null, typeof(Image), typeof(Button)).GetComponent<Button>();
            foreach (string t in texts) Text(t, b.transform, "");
            Host.Template(b.gameObject);
            return b;
        }

        /// Sets a private [SerializeField] field, as the inspector does.
        public static void Set(object target, string field, object value) {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .SetValue(target, value);
        }
    }
}
