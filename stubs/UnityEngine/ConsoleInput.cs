// Part of the stand-in of the Unity engine (the user's input and the screen, as console lines), not the engine itself.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityEngine
{
    /// <summary>
    /// The user's clicks and keys, typed as lines: click NAME, hold NAME [SECONDS], type NAME TEXT, pick NAME N,
    /// key KEY [FRAMES], drag NAME X Y [FRAMES], show [NAME], wait SECONDS, quit. NAME is an object's name
    /// or a path a/b/c.
    /// </summary>
    public static class ConsoleInput
    {
        /// <summary>
        /// Runs frames in real time until quit, feeding them the lines read from input.
        /// </summary>
        public static void Run(TextReader input)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Add(line);
            }) { IsBackground = true };
            reader.Start();
            DateTime resume = DateTime.UtcNow;
            while (!Engine.QuitRequested)
            {
                Engine.Step();
                while (DateTime.UtcNow >= resume && lines.TryTake(out string line))
                {
                    string[] words = line.Trim().Split(' ');
                    if (words[0] == "wait" && words.Length > 1)
                        resume = DateTime.UtcNow.AddSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                    else
                        Execute(line);
                }
                Thread.Sleep((int)(Engine.DeltaTime * 1000));
            }
        }

        /// <summary>Carries out one command line and prints what it did.</summary>
        public static void Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string command = words[0];
            if (command == "quit")
            {
                Application.Quit();
                return;
            }
            if (command == "show")
            {
                Console.Write(Show(words.Length > 1 ? words[1] : null));
                return;
            }
            if (words.Length < 2)
            {
                Console.WriteLine("? " + line);
                return;
            }
            if (command == "key")
            {
                KeyCode key;
                if (!Enum.TryParse(words[1], true, out key))
                {
                    Console.WriteLine("? no key " + words[1]);
                    return;
                }
                int frames = words.Length > 2 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 1;
                Input.SetKey(key, true);
                for (int i = 0; i < frames; i++) Engine.Step();
                Input.SetKey(key, false);
                return;
            }
            GameObject target = Engine.Find(words[1]);
            if (target == null)
            {
                Console.WriteLine("? no object " + words[1]);
                return;
            }
            string argument = words.Length > 2 ? words[2] : "";
            if (command == "hold")
            {
                Hold(target, argument);
                return;
            }
            Engine.InFrame(() =>
            {
                switch (command)
                {
                    case "click": Click(target); break;
                    case "type": Type(target, argument); break;
                    case "pick": Pick(target, argument); break;
                    case "drag": Drag(target, argument); break;
                    default: Console.WriteLine("? " + line); break;
                }
            });
        }

        /// <summary>A Button's onClick if it can be pressed, else the pointer handlers down, up, click.</summary>
        public static void Click(GameObject target) => Engine.InFrame(() =>
        {
            // The press goes straight to the named object with no raycast, so an object covered by
            // another or not a raycast target still gets it. In Unity, the EventSystem delivers a
            // click only to what the pointer's raycast hits.
            Button button = target.GetComponent<Button>();
            if (button != null && button.interactable && button.enabled && target.activeInHierarchy)
            {
                button.onClick.Invoke();
                return;
            }
            var data = new PointerEventData { position = new Vector2(target.transform.position.x, target.transform.position.y) };
            Engine.ComponentsOf(target).OfType<IPointerDownHandler>().ToList().ForEach(h => h.OnPointerDown(data));
            Engine.ComponentsOf(target).OfType<IPointerUpHandler>().ToList().ForEach(h => h.OnPointerUp(data));
            Engine.ComponentsOf(target).OfType<IPointerClickHandler>().ToList().ForEach(h => h.OnPointerClick(data));
        });

        /// <summary>A long press: pointer down on the object, frames for SECONDS (1 if not given) with the mouse button held, then pointer up.</summary>
        public static void Hold(GameObject target, string seconds)
        {
            var data = new PointerEventData { position = new Vector2(target.transform.position.x, target.transform.position.y) };
            Engine.InFrame(() => Engine.ComponentsOf(target).OfType<IPointerDownHandler>().ToList().ForEach(h => h.OnPointerDown(data)));
            float end = Time.time + (seconds == "" ? 1 : float.Parse(seconds, CultureInfo.InvariantCulture));
            // The mouse button is down for the whole press (SystemGame closes the egg window on it).
            Input.SetMouseButton(0, true);
            while (Time.time < end) Engine.Step();
            Input.SetMouseButton(0, false);
            Engine.InFrame(() => Engine.ComponentsOf(target).OfType<IPointerUpHandler>().ToList().ForEach(h => h.OnPointerUp(data)));
        }

        /// <summary>An input field's text, then its end-edit event.</summary>
        public static void Type(GameObject target, string text)
        {
            TMP_InputField field = target.GetComponent<TMP_InputField>();
            if (field == null)
            {
                Console.WriteLine("? not an input field: " + target.name);
                return;
            }
            field.text = text;
            field.onEndEdit.Invoke(text);
        }

        /// <summary>A dropdown's, slider's or toggle's value.</summary>
        public static void Pick(GameObject target, string value)
        {
            float number = float.Parse(value, CultureInfo.InvariantCulture);
            TMP_Dropdown dropdown = target.GetComponent<TMP_Dropdown>();
            Slider slider = target.GetComponent<Slider>();
            Toggle toggle = target.GetComponent<Toggle>();
            Selectable selectable = (Selectable)dropdown ?? (Selectable)slider ?? toggle;
            if (selectable != null && !selectable.interactable) Console.WriteLine("? locked: " + target.name);
            else if (dropdown != null) dropdown.value = (int)number;
            else if (slider != null) slider.value = number;
            else if (toggle != null) toggle.isOn = number != 0;
            else Console.WriteLine("? nothing to pick on " + target.name);
        }

        /// <summary>Pointer down on the object, a drag to X Y, held there for FRAMES frames (none if not given), then pointer up there.</summary>
        public static void Drag(GameObject target, string to)
        {
            string[] xy = to.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = xy.Length > 2 ? int.Parse(xy[2], CultureInfo.InvariantCulture) : 0;
            var start = new PointerEventData { position = new Vector2(target.transform.position.x, target.transform.position.y) };
            var end = new PointerEventData { position = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)) };
            // Unity's EventSystem also sends begin-drag before the first drag event, end-drag at
            // release and a drop to the object under the pointer. Here only pointer down, one drag
            // event and pointer up reach the object.
            Engine.ComponentsOf(target).OfType<IPointerDownHandler>().ToList().ForEach(h => h.OnPointerDown(start));
            Engine.ComponentsOf(target).OfType<IDragHandler>().ToList().ForEach(h => h.OnDrag(end));
            for (int i = 0; i < frames; i++) Engine.Step();
            Engine.ComponentsOf(target).OfType<IPointerUpHandler>().ToList().ForEach(h => h.OnPointerUp(end));
        }

        /// <summary>The active objects under name (or every root), with their texts, images and buttons.</summary>
        public static string Show(string name)
        {
            var text = new StringBuilder();
            if (name == null)
            {
                foreach (GameObject root in Engine.Roots.ToArray())
                    if (root.activeSelf) Show(root.transform, 0, text);
                return text.ToString();
            }
            GameObject target = Engine.Find(name);
            if (target == null) return "? no object " + name + "\n";
            if (!target.activeInHierarchy) return name + " is hidden\n";
            Show(target.transform, 0, text);
            return text.ToString();
        }

        static void Show(Transform t, int depth, StringBuilder text)
        {
            text.Append(' ', depth * 2).Append(t.gameObject.name);
            foreach (Component c in Engine.ComponentsOf(t.gameObject))
            {
                if (c is TMP_Text label && label.text.Length > 0) text.Append(" \"").Append(label.text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
                if (c is Image image && image.sprite != null) text.Append(" [image ").Append(image.sprite.name).Append(']');
                if (c is TMP_InputField field) text.Append(" [input \"").Append(field.text).Append("\"]");
                if (c is Button button) text.Append(button.interactable && button.enabled ? " [button]" : " [button, off]");
                string locked = c is Selectable s && !s.interactable && !(c is Button) ? ", locked" : "";
                if (c is TMP_Dropdown dropdown) text.Append(" [dropdown ").Append(dropdown.value).Append(locked).Append(']');
                if (c is Slider slider) text.Append(" [slider ").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append(locked).Append(']');
                if (c is Toggle toggle) text.Append(toggle.isOn ? " [on" : " [off").Append(locked).Append(']');
                if (c is Spine.Unity.SkeletonGraphic skeleton && skeleton.AnimationState.m_Name != null)
                    text.Append(" [anim ").Append(skeleton.AnimationState.m_Name).Append(']');
                if (c is VideoPlayer video) text.Append(" [video ").Append(video.isPlaying ? "playing " : "paused ").Append(video.frame)
                    .Append('/').Append(video.frameCount).Append(" at ").Append(t.localPosition).Append(']');
            }
            text.Append('\n');
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.activeSelf) Show(child, depth + 1, text);
            }
        }
    }
}
