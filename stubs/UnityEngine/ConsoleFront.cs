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

        static bool IsUI(GameObject go)
        {
            if (go.GetComponent<Graphic>() != null || go.GetComponent<Selectable>() != null || go.GetComponent<CanvasGroup>() != null)
                return true;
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

        static string OneLine(string text) { return text.Replace("\r", "").Replace("\n", " | ").Trim(); }

        static string Label(GameObject control)
        {
            return string.Join(" / ", control.GetComponentsInChildren<Text>().Where(t => t.enabled).Select(t => OneLine(t.text)).Where(t => t.Length > 0));
        }

        static List<GameObject> WorldObjects()
        {
            return ActiveObjects().Where(go => !IsUI(go) && go.GetComponents<Collider2D>().Any(c => c.enabled)).ToList();
        }

        static string Describe(GameObject control)
        {
            string disabled = Clickable(control) ? "" : " (disabled)";
            InputField input = control.GetComponent<InputField>();
            if (input != null)
                return "[input] " + control.name + ": \"" + input.text + "\"" + disabled;
            string label = Label(control);
            label = label.Length > 0 ? " \"" + label + "\"" : "";
            Toggle toggle = control.GetComponent<Toggle>();
            if (toggle != null)
                return "[toggle] " + control.name + label + ": " + (toggle.isOn ? "on" : "off") + disabled;
            return "[button] " + control.name + label + disabled;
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
            foreach (GameObject go in ActiveObjects())
            {
                if (IsControl(go))
                    controls.Add(Describe(go));
                else if (!IsInsideControl(go))
                {
                    Text text = go.GetComponent<Text>();
                    TextMesh mesh = go.GetComponent<TextMesh>();
                    string shown = OneLine(text != null && text.enabled ? text.text : mesh != null ? mesh.text : "");
                    if (shown.Length > 0)
                        texts.Add(shown);
                }
            }
            numbered = WorldObjects();
            StringBuilder b = new StringBuilder();
            Section(b, "Texts", texts);
            Section(b, "Controls", controls);
            Section(b, "World", numbered.Select((go, i) => (i + 1) + ". " + go.name + " at " + Position(go)).ToList());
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
        // The first active control with that object name (or else that label), preferring one that can be clicked.
        static GameObject FindControl(string name, Func<GameObject, bool> kind)
        {
            List<GameObject> controls = ActiveObjects().Where(go => IsControl(go) && kind(go)).ToList();
            List<GameObject> matches = controls.Where(go => string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 0)
                matches = controls.Where(go => string.Equals(Label(go), name, StringComparison.OrdinalIgnoreCase)).ToList();
            return matches.FirstOrDefault(Clickable) ?? matches.FirstOrDefault();
        }

        static string Click(string target)
        {
            if (target.Length == 0)
                return "Click what?";
            if (int.TryParse(target, out int number))
            {
                if (number < 1 || number > numbered.Count || numbered[number - 1] == null || !numbered[number - 1].activeInHierarchy)
                    numbered = WorldObjects();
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
            input.text = text;
            input.onEndEdit.Invoke(input.text);
            return null;
        }
        #endregion
    }
}
