// The console front (not part of the engine): the host's screen and mouse, one command a line (look, click, type, key, wait, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ConsoleFront
    {
        public const float Stretch = 1.5f;
        const string Help = "Commands: look | click NAME|NUMBER | type NAME TEXT | key KEY | wait SECONDS | quit";

        // The world objects as numbered by the last look.
        static List<GameObject> numbered = new List<GameObject>();

        internal static void Reset() { numbered = new List<GameObject>(); }

        // Prints the screen, then runs one command a line until the input ends or the game quits.
        public static void Run(TextReader input, TextWriter output)
        {
            PlayerLoop.Run(Stretch);
            output.WriteLine(Look());
            string line;
            while (!PlayerLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                output.WriteLine(Execute(line));
                output.Flush();
            }
        }

        // Runs one command, lets a short stretch of game time pass, and returns what it says followed by the screen.
        public static string Execute(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string said = null;
            try
            {
                switch (command)
                {
                    case "look":
                        return Look();
                    case "quit":
                        Application.Quit();
                        return "Bye.";
                    case "click":
                        said = Click(rest);
                        break;
                    case "type":
                        said = Type(rest);
                        break;
                    case "key":
                        if (Enum.TryParse(rest, true, out KeyCode key) && key != KeyCode.None)
                            Input.PressKey(key);
                        else
                            said = "No such key: " + rest;
                        break;
                    case "wait":
                        if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0)
                        {
                            PlayerLoop.Run(seconds);
                            return Look();
                        }
                        said = "Wait how many seconds?";
                        break;
                    default:
                        return Help;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                said = "Error: " + e.Message;
            }
            if (said == null)
                PlayerLoop.Run(Stretch);
            return said == null ? Look() : said + "\n" + Look();
        }

        #region Screen
        static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (GameObject root in GameObject.roots.ToArray())
                if (root.activeSelf)
                    foreach (Transform t in root.GetComponentsInChildren<Transform>())
                        yield return t.gameObject;
        }

        static bool UnderCanvas(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() != null)
                    return true;
            return false;
        }

        static bool HasClickTrigger(GameObject go)
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            return trigger != null && trigger.triggers.Any(e => e.eventID == EventTriggerType.PointerClick);
        }

        // Buttons, toggles, input fields and click triggers.
        static bool IsControl(GameObject go) { return go.GetComponent<Selectable>() != null || HasClickTrigger(go); }

        static bool IsInsideControl(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (IsControl(t.gameObject))
                    return true;
            return false;
        }

        static bool Clickable(GameObject go)
        {
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null)
                return selectable.enabled && selectable.IsInteractable();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                    return false;
            }
            return true;
        }

        // Rich-text tags are drawn as styling, not shown as text.
        static string OneLine(string text) { return System.Text.RegularExpressions.Regex.Replace(text, "</?(b|i|color|size)(=[^>]*)?>", "").Replace("\r", "").Replace("\n", " | ").Trim(); }

        // The control's texts, or else the name of the picture it shows.
        static string Label(GameObject control)
        {
            string label = string.Join(" / ", control.GetComponentsInChildren<Text>().Where(t => t.enabled).Select(t => OneLine(t.text)).Where(t => t.Length > 0));
            Image picture = control.GetComponentsInChildren<Image>().FirstOrDefault(i => i.enabled && i.sprite != null);
            return label.Length > 0 || picture == null ? label : "picture: " + picture.sprite.name;
        }

        // A full-screen raycast target of the UI: it takes the clicks from the world under it.
        static bool IsBlocker(GameObject go)
        {
            Graphic graphic = go.GetComponent<Graphic>();
            RectTransform rect = (RectTransform)go.transform;
            return graphic != null && graphic.enabled && graphic.raycastTarget && rect.anchorMin == Vector2.zero && rect.anchorMax == Vector2.one && UnderCanvas(go);
        }

        // The world objects with a collider: those of the screen the topmost blocker covers with, or with no blocker those outside the UI.
        static List<GameObject> WorldObjects()
        {
            List<GameObject> active = ActiveObjects().ToList();
            GameObject blocker = active.LastOrDefault(IsBlocker);
            return active.Where(go => !IsControl(go) && go.GetComponents<Collider2D>().Any(c => c.enabled)
                && (blocker != null ? go.transform.IsChildOf(blocker.transform.parent) : !UnderCanvas(go))).ToList();
        }

        // The active controls by the names shown: NAME#1, NAME#2, … where several share a name. Those
        // drawn before the topmost blocker, outside the screen it belongs to, lie under it.
        static List<KeyValuePair<string, GameObject>> Controls()
        {
            List<GameObject> active = ActiveObjects().ToList();
            GameObject blocker = active.LastOrDefault(IsBlocker);
            int cover = blocker == null ? -1 : active.IndexOf(blocker);
            List<GameObject> controls = active.Where((go, i) => IsControl(go) && (i > cover || go.transform.IsChildOf(blocker.transform.parent))).ToList();
            return controls.Select(go =>
            {
                List<GameObject> same = controls.FindAll(c => c.name == go.name);
                return new KeyValuePair<string, GameObject>(same.Count < 2 ? go.name : go.name + "#" + (same.IndexOf(go) + 1), go);
            }).ToList();
        }

        static string Describe(GameObject control, string name)
        {
            string disabled = Clickable(control) ? "" : " (disabled)";
            InputField input = control.GetComponent<InputField>();
            if (input != null)
                return "[input] " + name + ": \"" + input.text + "\"" + disabled;
            string label = Label(control);
            label = label.Length > 0 ? " \"" + label + "\"" : "";
            Toggle toggle = control.GetComponent<Toggle>();
            if (toggle != null)
                return "[toggle] " + name + label + ": " + (toggle.isOn ? "on" : "off") + disabled;
            return "[button] " + name + label + disabled;
        }

        // The picture a world object shows where it differs from its name (e.g. a used chest).
        static string Shows(GameObject go)
        {
            SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
            return renderer != null && renderer.sprite != null && renderer.sprite.name != go.name.Replace("(Clone)", "") ? " (" + renderer.sprite.name + ")" : "";
        }

        static string Position(GameObject go)
        {
            Vector3 p = go.transform.position;
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y);
        }

        // The active UI's texts in hierarchy order, its buttons, toggles and input fields, and the clickable world objects numbered.
        public static string Look()
        {
            List<string> texts = new List<string>(), controls = new List<string>();
            foreach (KeyValuePair<string, GameObject> control in Controls())
                controls.Add(Describe(control.Value, control.Key));
            foreach (GameObject go in ActiveObjects())
            {
                if (!IsInsideControl(go))
                {
                    Text text = go.GetComponent<Text>();
                    TextMesh mesh = go.GetComponent<TextMesh>();
                    string shown = OneLine(text != null && text.enabled ? text.text : mesh != null ? mesh.text : "");
                    if (shown.Length > 0)
                        texts.Add(shown);
                    Image bar = go.GetComponent<Image>();
                    if (bar != null && bar.enabled && bar.type == Image.Type.Filled)
                        texts.Add(go.name + ": " + Mathf.RoundToInt(bar.fillAmount * 100) + "%");
                }
            }
            numbered = WorldObjects();
            StringBuilder b = new StringBuilder();
            Section(b, "Texts", texts);
            Section(b, "Controls", controls);
            Section(b, "World", numbered.Select((go, i) => (i + 1) + ". " + go.name + Shows(go) + " at " + Position(go)).ToList());
            return b.Length == 0 ? "(nothing on the screen)" : b.ToString().TrimEnd('\n');
        }

        static void Section(StringBuilder b, string title, List<string> lines)
        {
            if (lines.Count == 0)
                return;
            b.Append(title).Append(":\n");
            foreach (string line in lines)
                b.Append("  ").Append(line).Append('\n');
        }
        #endregion

        #region Commands
        // The first active control with that shown or object name (or else that label, or its first part), preferring one that can be clicked.
        static GameObject FindControl(string name, Func<GameObject, bool> kind)
        {
            List<KeyValuePair<string, GameObject>> controls = Controls().Where(c => kind(c.Value)).ToList();
            List<GameObject> matches = controls.Where(c => string.Equals(c.Key, name, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Value.name, name, StringComparison.OrdinalIgnoreCase)).Select(c => c.Value).ToList();
            if (matches.Count == 0)
                matches = controls.Select(c => c.Value).Where(go => string.Equals(Label(go), name, StringComparison.OrdinalIgnoreCase) || string.Equals(Label(go).Split(" / ")[0], name, StringComparison.OrdinalIgnoreCase)).ToList();
            return matches.FirstOrDefault(Clickable) ?? matches.FirstOrDefault();
        }

        static string Click(string target)
        {
            if (target.Length == 0)
                return "Click what?";
            if (int.TryParse(target, out int number))
            {
                List<GameObject> world = WorldObjects();
                if (number < 1 || number > numbered.Count || !world.Contains(numbered[number - 1]))
                    numbered = world;
                if (number < 1 || number > numbered.Count)
                    return "No such world object: " + number;
                Input.hoveredObject = numbered[number - 1];
                Input.PressMouseButton();
                return null;
            }
            GameObject control = FindControl(target, go => go.GetComponent<InputField>() == null);
            if (control == null)
                return "No such button: " + target;
            if (!Clickable(control))
                return control.name + " is disabled.";
            Toggle toggle = control.GetComponent<Toggle>();
            Button button = control.GetComponent<Button>();
            // Unity delivers a click as pointer events from an EventSystem raycast. Here a toggle
            // is flipped, or a button's onClick is invoked directly, and then any click trigger is
            // fired.
            if (toggle != null)
                toggle.isOn = !toggle.isOn;
            else if (button != null)
                button.onClick.Invoke();
            EventTrigger trigger = control.GetComponent<EventTrigger>();
            if (trigger != null)
                trigger.Fire(EventTriggerType.PointerClick);
            return null;
        }

        static string Type(string rest)
        {
            string name, text;
            if (rest.StartsWith("\"") && rest.IndexOf('"', 1) > 0)
            {
                name = rest.Substring(1, rest.IndexOf('"', 1) - 1);
                text = rest.Substring(rest.IndexOf('"', 1) + 1).Trim();
            }
            else
            {
                int space = rest.IndexOf(' ');
                name = space < 0 ? rest : rest.Substring(0, space);
                text = space < 0 ? "" : rest.Substring(space + 1);
            }
            GameObject go = FindControl(name, x => x.GetComponent<InputField>() != null);
            if (go == null)
                return "No such input field: " + name;
            if (!Clickable(go))
                return go.name + " is disabled.";
            InputField input = go.GetComponent<InputField>();
            // Unity's InputField raises onEndEdit only when the user finishes editing, not when
            // text is set from code. Here it is invoked right after the text is set, as if the
            // text had been typed and submitted.
            input.text = text;
            input.onEndEdit.Invoke(input.text);
            return null;
        }
        #endregion
    }
}
