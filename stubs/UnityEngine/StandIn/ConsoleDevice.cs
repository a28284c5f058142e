// Console device of the engine stand-in (not part of Unity): the screen, mouse and keyboard as text commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    internal static class ConsoleDevice
    {
        internal static void Run(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return;
            }
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "click":
                    Click(rest);
                    break;
                case "type":
                    Type(args[0], rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : "");
                    break;
                case "key":
                    Input.keys.Add(Enum.Parse<KeyCode>(rest, true));
                    break;
                case "send":
                    var target = GameObject.Find(args[0]) ?? throw new ArgumentException("no active object " + args[0]);
                    target.SendMessage(args[1], args.Length > 2 ? string.Join(" ", args.Skip(2)) : null);
                    break;
                case "axis":
                    Input.axes[args[0]] = float.Parse(args[1], CultureInfo.InvariantCulture);
                    break;
                case "button":
                    Input.buttons.Add(rest);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture), 0);
                    Input.mouseDown = true;
                    EventSystem.current?.SetSelectedGameObject(null);
                    break;
                case "tree":
                    foreach (Transform child in (GameObject.Find("ALLCanvas") ?? throw new ArgumentException("no ALLCanvas")).transform)
                    {
                        Print(child, 0);
                    }
                    break;
                default:
                    Debug.Log("unknown command: " + line);
                    break;
            }
        }

        // The first active object of that name under ALLCanvas, depth first.
        static GameObject Under(string name)
        {
            var canvas = GameObject.Find("ALLCanvas");
            var hit = canvas == null ? null : SceneManagement.SceneManager.Walk(canvas).Skip(1).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            return hit ?? throw new ArgumentException("no active object " + name + " under ALLCanvas");
        }

        static void Click(string name)
        {
            var go = Under(name);
            // As with a mouse, the press selects this frame and the release clicks in the next one.
            EventSystem.current?.SetSelectedGameObject(go);
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            if (button == null && toggle == null)
            {
                throw new ArgumentException(name + " has no Button or Toggle");
            }
            Engine.Post(() =>
            {
                if (button != null)
                {
                    button.Press();
                }
                else
                {
                    toggle.Press();
                }
            });
        }

        static void Type(string name, string text)
        {
            var go = Under(name);
            var field = go.GetComponent<InputField>() ?? throw new ArgumentException(name + " has no InputField");
            EventSystem.current?.SetSelectedGameObject(go);
            field.text = text;
        }

        static void Print(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            var go = t.gameObject;
            var line = new string(' ', depth * 2) + go.name;
            if (go.GetComponent<Text>() is Text text)
            {
                line += ": \"" + text.text.Replace("\n", "\\n") + "\"";
            }
            if (go.GetComponent<InputField>() is InputField field)
            {
                line += " [input \"" + field.text + "\"]";
            }
            if (go.GetComponent<Toggle>() is Toggle toggle)
            {
                line += toggle.isOn ? " [on]" : " [off]";
            }
            Debug.Log(line);
            foreach (Transform child in t)
            {
                Print(child, depth + 1);
            }
        }
    }
}
