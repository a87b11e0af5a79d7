// The engine's input module and the host's command reader. Each typed command is what a finger does on the device;
// it is delivered inside a frame, from this component's Update on the EventSystem object, as the engine delivers
// touches, and a few frames run after it so the game reacts. `show` prints what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SummonersLeague;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class Commands : MonoBehaviour
    {
        const int DragFrames = 20;
        static readonly Queue<IEnumerator> queue = new();
        static readonly HashSet<GameObject> hovered = new();
        static IEnumerator current;

        void Update()
        {
            if (current == null && queue.Count > 0) current = queue.Dequeue();
            try { if (current != null && !current.MoveNext()) current = null; }
            catch { current = null; throw; }
        }

        /// <summary>Forgets the pointer's state and any gesture under way (after Engine.Reset).</summary>
        public static void Reset()
        {
            queue.Clear();
            hovered.Clear();
            current = null;
        }

        public static void Run(TextReader input)
        {
            Console.WriteLine("Commands: click PATH | drag PATH X Y | type PATH TEXT | select PATH N | wait SECONDS | show | quit");
            Step(2);
            for (string line; (line = input.ReadLine()) != null && Execute(line);) { }
        }

        /// <summary>Runs one command line and the frames it takes; false on quit.</summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            Console.WriteLine("> " + line);
            string[] words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            if (words[0] == "quit") return false;
            else if (words[0] == "show") Show();
            else if (words[0] == "wait") { if (Number(rest, out float s)) Step(Mathf.RoundToInt(s * 60)); }
            else
            {
                IEnumerator action = words[0] switch { "click" => Click(rest), "drag" => Drag(rest), "type" => Type(rest), "select" => Select(rest), _ => Unknown(words[0]) };
                if (action == null) return true;
                queue.Enqueue(action);
                for (int i = 0; i < 600 && (queue.Count > 0 || current != null); i++) Step(1);
                Step(10);
            }
            return true;
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++) Engine.Step(1f / 60f);
        }

        static IEnumerator Unknown(string command)
        {
            Console.WriteLine("error: unknown command " + command);
            return null;
        }

        static bool Number(string text, out float value)
        {
            bool ok = float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            if (!ok) Console.WriteLine("error: not a number: " + text);
            return ok;
        }

        static IEnumerator Click(string path)
        {
            GameObject go = Find(path);
            return go == null ? null : Gesture(go, ScreenPos(go.transform), ScreenPos(go.transform), false);
        }

        static IEnumerator Drag(string args)
        {
            string[] w = args.Split(' ');
            if (w.Length < 3) { Console.WriteLine("error: drag PATH X Y"); return null; }
            GameObject go = Find(string.Join(" ", w.Take(w.Length - 2)));
            if (go == null || !Number(w[^2], out float x) || !Number(w[^1], out float y)) return null;
            return Gesture(go, ScreenPos(go.transform), new Vector2(x, y), true);
        }

        static IEnumerator Type(string args)
        {
            string[] w = args.Split(' ', 2);
            InputField field = Find(w[0])?.GetComponentInChildren<InputField>();
            if (field == null) { Console.WriteLine("error: no input field at " + w[0]); return null; }
            return Once(() => { field.text = w.Length > 1 ? w[1] : ""; field.onEndEdit.Invoke(field.text); });
        }

        static IEnumerator Select(string args)
        {
            string[] w = args.Split(' ', 2);
            Dropdown dropdown = Find(w[0])?.GetComponentInChildren<Dropdown>();
            if (dropdown == null) { Console.WriteLine("error: no dropdown at " + w[0]); return null; }
            return w.Length > 1 && Number(w[1], out float n) ? Once(() => dropdown.value = (int)n) : null;
        }

        static IEnumerator Once(System.Action action)
        {
            action();
            yield break;
        }

        /// <summary>A press on the object at from, moved to to (a drag over DragFrames frames) and released there.</summary>
        static IEnumerator Gesture(GameObject go, Vector2 from, Vector2 to, bool drag)
        {
            var e = new PointerEventData(EventSystem.current) { position = from, pressPosition = from, pointerPress = go };
            Pointer(from, true);
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
            if (drag)
            {
                ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.initializePotentialDrag);
                e.dragging = true;
                e.pointerDrag = ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.beginDragHandler);
                for (int i = 1; i <= DragFrames; i++)
                {
                    yield return null;
                    Vector2 p = Vector2.Lerp(from, to, i / (float)DragFrames);
                    e.delta = p - e.position;
                    e.position = p;
                    Pointer(p, true);
                    ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.dragHandler);
                }
                ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.endDragHandler);
            }
            yield return null;
            Pointer(to, false);
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
            if (!drag) ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerClickHandler);
            Input.mousePosition = new Vector3(-1, -1);
        }

        /// <summary>Moves the pointer: Input, and enter/exit to the UI handlers whose rectangle it comes into or leaves.</summary>
        static void Pointer(Vector2 p, bool down)
        {
            Input.mousePosition = p;
            Input.SetMouseButton(0, down);
            var e = new PointerEventData(EventSystem.current) { position = p };
            foreach (var r in FindObjectsOfType<RectTransform>().Where(r => r.GetComponent<IPointerEnterHandler>() != null || r.GetComponent<IPointerExitHandler>() != null))
            {
                Vector2 c = ScreenPos(r), half = Vector2.Scale(r.rect.size, r.lossyScale) / 2;
                bool inside = Mathf.Abs(p.x - c.x) <= half.x && Mathf.Abs(p.y - c.y) <= half.y;
                if (inside && hovered.Add(r.gameObject)) ExecuteEvents.Execute(r.gameObject, e, ExecuteEvents.pointerEnterHandler);
                else if (!inside && hovered.Remove(r.gameObject)) ExecuteEvents.Execute(r.gameObject, e, ExecuteEvents.pointerExitHandler);
            }
        }

        /// <summary>Screen pixels: a UI element placed by its anchors in its parent's rectangle, a world object through the camera.</summary>
        static Vector2 ScreenPos(Transform t)
        {
            Camera camera = Camera.main;
            if (t is RectTransform r) return PivotPos(r) + Vector2.Scale(r.rect.center, r.lossyScale);
            return camera == null ? (Vector2)t.position : (Vector2)camera.WorldToScreenPoint(t.position);
        }

        static Vector2 PivotPos(RectTransform r)
        {
            if (!(r.parent is RectTransform p)) return r.position;
            Rect pr = p.rect;
            Vector2 local = pr.min + Vector2.Scale(pr.size, new Vector2(Mathf.Lerp(r.anchorMin.x, r.anchorMax.x, r.pivot.x), Mathf.Lerp(r.anchorMin.y, r.anchorMax.y, r.pivot.y))) + r.anchoredPosition;
            return PivotPos(p) + Vector2.Scale(local, p.lossyScale);
        }

        static IEnumerable<Transform> Roots() => FindObjectsOfType<Transform>().Where(t => t.parent == null);

        /// <summary>A path as GameObject.Find takes it; NAME[i] picks the i-th active sibling of that name.</summary>
        static GameObject Find(string path)
        {
            Transform t = null;
            foreach (string part in path.Trim('/').Split('/'))
            {
                Match m = Regex.Match(part, @"^(.*)\[(\d+)\]$");
                string name = m.Success ? m.Groups[1].Value : part;
                var candidates = t == null ? Roots() : t.Cast<Transform>().Where(c => c.gameObject.activeInHierarchy);
                t = candidates.Where(c => c.name == name).ElementAtOrDefault(m.Success ? int.Parse(m.Groups[2].Value) : 0);
                if (t == null) break;
            }
            GameObject go = t != null ? t.gameObject : path.Contains('/') ? null : GameObject.Find(path);
            if (go == null) Console.WriteLine("error: no active object at " + path);
            return go;
        }

        static string PathOf(Transform t)
        {
            var siblings = (t.parent == null ? Roots() : t.parent.Cast<Transform>().Where(c => c.gameObject.activeInHierarchy)).Where(c => c.name == t.name).ToList();
            string name = siblings.Count > 1 ? t.name + "[" + siblings.IndexOf(t) + "]" : t.name;
            return t.parent == null ? name : PathOf(t.parent) + "/" + name;
        }

        static string Xy(Vector2 p) => string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0})", p.x, p.y);

        /// <summary>The active UI (each object that takes a touch or shows a text, with its path and screen position),
        /// then the units on the field.</summary>
        static void Show()
        {
            Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.0", CultureInfo.InvariantCulture));
            foreach (var root in Roots().Where(r => r.GetComponent<Canvas>() != null)) ShowUI(root);
            uint me = ProfileManager.Instance.playerNet != null ? ProfileManager.Instance.playerNet.netId.Value : 0;
            foreach (Spell unit in UnitManager.GetAllUnits())
            {
                Vector3 w = unit.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "unit {0} team {1} ({2}) health {3}/{4} world ({5:0.0},{6:0.0},{7:0.0}) screen {8}",
                    PathOf(unit.transform), unit.clientID, unit.clientID == me ? "you" : "opponent", unit.Health.CurHealth, unit.Health.MaxHealth, w.x, w.y, w.z, Xy(ScreenPos(unit.transform))));
            }
        }

        static bool Label(Transform t) => t.GetComponent<Text>() != null && t.childCount == 0 && !Interactive(t);
        static bool Interactive(Transform t) => t.GetComponents<Component>().Any(c => (c is IEventSystemHandler || c is Selectable) && (!(c is Behaviour b) || b.enabled));

        static void ShowUI(Transform t)
        {
            var texts = new List<string>();
            if (t.GetComponent<Text>() is Text own && own.text.Length > 0) texts.Add(own.text);
            bool interactive = Interactive(t);
            var labels = t.Cast<Transform>().Where(c => interactive && c.gameObject.activeInHierarchy && Label(c)).ToList();
            texts.AddRange(labels.Select(c => c.GetComponent<Text>().text).Where(s => s.Length > 0));
            string state = t.GetComponent<Image>()?.sprite is Sprite s && s.name.Length > 0 && s.name != "blank" ? " [" + s.name + "]" : "";
            if (t.GetComponent<Selectable>() is Selectable sel && !sel.interactable) state += " [disabled]";
            if (interactive || texts.Count > 0 || state.Length > 0)
                Console.WriteLine((interactive ? "* " : "  ") + PathOf(t) + " " + Xy(ScreenPos(t)) + state + (texts.Count > 0 ? " \"" + string.Join("\" \"", texts) + "\"" : ""));
            foreach (Transform c in t) if (c.gameObject.activeInHierarchy && !labels.Contains(c)) ShowUI(c);
        }
    }
}
