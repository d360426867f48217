// The input and screen stand-in of the player: typed lines act as a user's taps, typing, keys and drags would,
// through the EventSystems handlers of the components at an object path (a hierarchy path of an active object, or
// the end of one that is unique; `path#N` picks the N-th of several), and `screen` prints the UI shown.
//   click <path>            pointer down, up and click on the object (Button.onClick, Toggle, Dropdown, ...); the
//                           path may hold spaces (a dropdown's items)
//   type <path> <text>      sets the InputField's text (onValueChanged) and ends the edit (onEndEdit)
//   key <KeyCode> down|up   holds or lets go a key: arrows and WASD drive the Horizontal and Vertical axes
//   drag <path> <x> <y>     presses the object (once, then begins the drag) and drags the pointer to that screen point
//   drag <path> <to path>   the same, to where the object at the other path is
//   drag <path> up          lets go of it and ends the drag there
//   screen                  the active scene, then its active UI objects by depth, with their widgets, texts and
//                           values (a slider's, a dropdown's choice, a canvas group's alpha below 1)
//   quit                    stops the player
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
    static class Commands
    {
        static readonly HashSet<string> keys = new HashSet<string>();
        static readonly Dictionary<GameObject, PointerEventData> pressed = new Dictionary<GameObject, PointerEventData>();

        /// Runs one typed line; false for quit.
        public static bool Run(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "screen": PrintScreen(); return true;
                    case "click" when words.Length >= 2: Click(Find(string.Join(' ', words.Skip(1)))); return true;
                    case "type" when words.Length >= 2: Type(Find(words[1]), words.Length > 2 ? words[2] : ""); return true;
                    case "key" when words.Length == 3: Key(words[1], words[2] == "down"); return true;
                    case "drag" when words.Length == 3: Drag(Find(words[1]), words[2].Split(' ')); return true;
                }
                System.Console.WriteLine("? " + line + " (click <path>, type <path> <text>, key <KeyCode> down|up, drag <path> <x> <y>|up, screen, quit)");
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                System.Console.WriteLine("? " + e.Message);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        static void Click(GameObject target)
        {
            var data = Pointer(target, target.transform.position);
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        static void Type(GameObject target, string text)
        {
            var field = target.GetComponent<InputField>() ?? throw new ArgumentException(Path(target) + " has no InputField");
            if (!field.IsActive() || !field.IsInteractable()) return;
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        }

        static void Key(string key, bool down)
        {
            if (down) keys.Add(key.ToLowerInvariant()); else keys.Remove(key.ToLowerInvariant());
            Input.SetAxis("Horizontal", Held("rightarrow", "d") - Held("leftarrow", "a"));
            Input.SetAxis("Vertical", Held("uparrow", "w") - Held("downarrow", "s"));
        }

        static float Held(params string[] names) => names.Any(keys.Contains) ? 1f : 0f;

        static void Drag(GameObject target, string[] to)
        {
            if (to[0] == "up")
            {
                if (!pressed.Remove(target, out var last)) return;
                Send<IPointerUpHandler>(target, h => h.OnPointerUp(last));
                Send<IEndDragHandler>(target, h => h.OnEndDrag(last));
                return;
            }
            var point = to.Length == 1 ? (Vector2)Find(to[0]).transform.position : new Vector2(float.Parse(to[0]), float.Parse(to[1]));
            if (!pressed.TryGetValue(target, out var data))
            {
                pressed[target] = data = Pointer(target, target.transform.position);
                Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
                data.position = point;
                Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            }
            data.position = point;
            Send<IDragHandler>(target, h => h.OnDrag(data));
        }

        static PointerEventData Pointer(GameObject target, Vector3 at) => new PointerEventData
        {
            position = at,
            pressEventCamera = target.GetComponentInParent<Canvas>()?.worldCamera,
        };

        /// Calls the handlers of the nearest object, from the target up its parents, that has any, as EventSystems
        /// does.
        static void Send<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<Component>().OfType<T>().ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers) call(h);
                return;
            }
        }

        /// The active object at that path, or the one active object whose path ends with it.
        /// The object at that path; `path#N` picks the N-th (from 1) of the objects the path names, in the order
        /// `screen` prints them.
        static GameObject Find(string path)
        {
            int hash = path.LastIndexOf('#'), nth = 0;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash);
            var all = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.transform.parent == null)
                .SelectMany(root => InOrder(root.transform)).ToArray();
            var exact = all.Where(go => Path(go) == path).ToArray();
            var found = exact.Length > 0 ? exact : all.Where(go => Path(go).EndsWith("/" + path)).ToArray();
            if (nth > 0 && nth <= found.Length) return found[nth - 1];
            if (found.Length == 1) return found[0];
            throw new ArgumentException(found.Length == 0 ? "no active object " + path
                : path + " names " + found.Length + " objects: " + string.Join(", ", found.Select(Path)));
        }

        static IEnumerable<GameObject> InOrder(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
                foreach (var go in InOrder(t.GetChild(i))) yield return go;
        }

        static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

        /// The active objects that hold UI (a Canvas, a widget or a label) or have some under them, one a line,
        /// indented by depth: path, widgets, text.
        static void PrintScreen()
        {
            System.Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (var root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.transform.parent == null))
                Print(root.transform, 0);
        }

        static void Print(Transform t, int depth)
        {
            if (!t.gameObject.activeInHierarchy || !t.GetComponentsInChildren<Component>().Any(IsUi)) return;
            var widgets = t.gameObject.GetComponents<Component>().Where(IsUi).ToArray();
            var line = new string(' ', 2 * depth) + Path(t.gameObject);
            if (widgets.Length > 0) line += " [" + string.Join(" ", widgets.Select(Describe)) + "]";
            System.Console.WriteLine(line);
            for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
        }

        static bool IsUi(Component c) => c is Canvas || c is Graphic || c is Selectable || c is CanvasGroup group && group.alpha < 1f;

        static string Describe(Component c)
        {
            string name = c.GetType().Name;
            switch (c)
            {
                case Text text: return name + " \"" + text.text + "\"";
                case CanvasGroup group: return name + " alpha " + Number(group.alpha);
                case Selectable selectable: return name + Value(selectable) + (selectable.IsInteractable() ? "" : " disabled");
                default: return name;
            }
        }

        /// What a control holds: a field's text, a toggle's state, a slider's value, the text of a dropdown's choice.
        static string Value(Selectable c)
        {
            switch (c)
            {
                case InputField field: return " \"" + field.text + "\"";
                case Toggle toggle: return toggle.isOn ? " on" : " off";
                case Slider slider: return " " + Number(slider.value);
                case Dropdown dropdown: return " \"" + (dropdown.options.Count > 0 ? dropdown.options[dropdown.value].text : "") + "\"";
                default: return "";
            }
        }

        static string Number(float value) => value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
    }
}
