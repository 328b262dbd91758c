// Stand-in for the Rewired input manager: players read actions from the engine stand-in's Input and
// from joysticks the host plugs in, through the action map in Data/RewiredActions.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Rewired's ControllerType also has a Custom kind for controllers defined in code. This stub
    /// has only these three, and GetControllers returns an empty array for any other value.
    /// </summary>
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }

    public delegate void ActiveControllerChangedDelegate(Controller controller);

    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();

        // One action of the map: what makes it positive (+1) or negative (-1).
        internal class ActionMap
        {
            public List<KeyCode> keys = new List<KeyCode>(), negativeKeys = new List<KeyCode>();
            public List<int> mouseButtons = new List<int>(), buttons = new List<int>(), negativeButtons = new List<int>();
            public List<string> mouseAxes = new List<string>();
            public List<int> axes = new List<int>(); // index + 1, negative = inverted
            public bool held, wasHeld;
            public float value, pressTime;
        }

        internal static readonly string[] joystickButtonNames, joystickAxisNames;
        internal static readonly Dictionary<string, ActionMap> actions = new Dictionary<string, ActionMap>();
        static int sampledFrame = -1;

        static ReInput()
        {
            Engine.frameEnded += OnFrameEnded;
            // Actions and joystick element names come from this JSON file beside the program.
            // Rewired itself takes its actions and maps from the Input Manager data set up in its
            // editor.
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "RewiredActions.json");
            joystickButtonNames = joystickAxisNames = new string[0];
            if (!File.Exists(path))
            {
                Debug.LogError("Rewired: action map not found at " + path);
                return;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement root = doc.RootElement;
                joystickButtonNames = Strings(root, "joystickButtons").ToArray();
                joystickAxisNames = Strings(root, "joystickAxes").ToArray();
                foreach (JsonProperty p in root.GetProperty("actions").EnumerateObject())
                {
                    ActionMap a = new ActionMap();
                    foreach (string k in Strings(p.Value, "keys")) a.keys.Add(Enum.Parse<KeyCode>(k));
                    foreach (string k in Strings(p.Value, "negativeKeys")) a.negativeKeys.Add(Enum.Parse<KeyCode>(k));
                    foreach (string b in Strings(p.Value, "mouseButtons")) a.mouseButtons.Add(int.Parse(b));
                    a.mouseAxes.AddRange(Strings(p.Value, "mouseAxes"));
                    foreach (string b in Strings(p.Value, "joystickButtons")) a.buttons.Add(Index(joystickButtonNames, b));
                    foreach (string b in Strings(p.Value, "negativeJoystickButtons")) a.negativeButtons.Add(Index(joystickButtonNames, b));
                    foreach (string x in Strings(p.Value, "joystickAxes"))
                    {
                        bool inverted = x.StartsWith("-");
                        int i = Index(joystickAxisNames, inverted ? x.Substring(1) : x) + 1;
                        a.axes.Add(inverted ? -i : i);
                    }
                    actions[p.Name] = a;
                }
            }
        }

        static List<string> Strings(JsonElement e, string property)
        {
            List<string> list = new List<string>();
            if (e.TryGetProperty(property, out JsonElement arr))
                foreach (JsonElement s in arr.EnumerateArray())
                    list.Add(s.ValueKind == JsonValueKind.String ? s.GetString() : s.GetRawText());
            return list;
        }

        internal static int Index(string[] names, string name)
        {
            int i = Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && !int.TryParse(name, out i)) throw new ArgumentException("Rewired: unknown joystick element " + name);
            return i;
        }

        // Reads every action once a frame (at the first query, or at the frame's end). Input fed between
        // frames is seen in the next frame.
        internal static void Sample()
        {
            if (sampledFrame == Time.frameCount) return;
            sampledFrame = Time.frameCount;
            controllers.DetectActivity();
            foreach (ActionMap a in actions.Values)
            {
                float value = 0f;
                bool held = false;
                foreach (KeyCode k in a.keys) if (Input.GetKey(k) || Input.GetKeyDown(k)) { held = true; value = Max(value, 1f); }
                foreach (KeyCode k in a.negativeKeys) if (Input.GetKey(k) || Input.GetKeyDown(k)) { held = true; value = Max(value, -1f); }
                foreach (int b in a.mouseButtons) if (Input.GetMouseButton(b) || Input.GetMouseButtonDown(b)) { held = true; value = Max(value, 1f); }
                foreach (string m in a.mouseAxes) value = Max(value, MouseAxis(m));
                foreach (Joystick j in controllers.joysticks)
                {
                    if (!j.enabled) continue;
                    foreach (int b in a.buttons) if (j.buttons[b]) { held = true; value = Max(value, 1f); }
                    foreach (int b in a.negativeButtons) if (j.buttons[b]) { held = true; value = Max(value, -1f); }
                    foreach (int x in a.axes) value = Max(value, x > 0 ? j.axes[x - 1] : -j.axes[-x - 1]);
                }
                // An axis pushed past half way also holds the action as a button.
                held |= Mathf.Abs(value) >= 0.5f;
                if (held && !a.held) a.pressTime = Time.unscaledTime;
                a.held = held;
                a.value = value;
            }
        }

        // Host/test-facing: unplugs every joystick, forgets listeners and action states.
        public static void Reset()
        {
            controllers.Reset();
            foreach (ActionMap a in actions.Values) { a.held = a.wasHeld = false; a.value = 0f; }
            sampledFrame = -1;
        }

        static float Max(float a, float b) { return Mathf.Abs(b) > Mathf.Abs(a) ? b : a; }

        static float MouseAxis(string axis)
        {
            switch (axis)
            {
                case "Wheel": return Input.mouseScrollDelta.y;
                case "WheelHorizontal": return Input.mouseScrollDelta.x;
                default: throw new ArgumentException("Rewired: unknown mouse axis " + axis);
            }
        }

        static void OnFrameEnded()
        {
            Sample();
            foreach (ActionMap a in actions.Values) a.wasHeld = a.held;
        }

        internal static ActionMap Action(string name)
        {
            if (!actions.TryGetValue(name, out ActionMap a)) throw new ArgumentException("Rewired: no action named " + name);
            Sample();
            return a;
        }
    }

    public sealed class PlayerHelper
    {
        readonly List<Player> list = new List<Player> { new Player() };

        public Player GetPlayer(int playerId)
        {
            return playerId >= 0 && playerId < list.Count ? list[playerId] : null;
        }
    }

    // Every player reads the whole map from all controllers; the game uses player 0 only.
    public class Player
    {
        internal Player() { }

        public bool GetButton(string actionName) { return ReInput.Action(actionName).held; }
        public bool GetButtonDown(string actionName) { var a = ReInput.Action(actionName); return a.held && !a.wasHeld; }
        public bool GetButtonUp(string actionName) { var a = ReInput.Action(actionName); return !a.held && a.wasHeld; }

        // Held for at least `time` seconds.
        public bool GetButtonTimedPress(string actionName, float time)
        {
            var a = ReInput.Action(actionName);
            return a.held && Time.unscaledTime - a.pressTime >= time;
        }

        public float GetAxis(string actionName) { return ReInput.Action(actionName).value; }
        /// <summary>
        /// Returns the same value as GetAxis. In Rewired the raw value skips the dead zones,
        /// sensitivity and digital-axis smoothing that GetAxis applies, but here both give the
        /// sampled value at once.
        /// </summary>
        public float GetAxisRaw(string actionName) { return ReInput.Action(actionName).value; }

        public bool GetAnyButton()
        {
            ReInput.Sample();
            foreach (var a in ReInput.actions.Values) if (a.held) return true;
            return false;
        }
    }

    public class Controller
    {
        public readonly int id;
        public readonly string name;
        public readonly ControllerType type;
        bool _enabled = true;

        internal Controller(int id, string name, ControllerType type) { this.id = id; this.name = name; this.type = type; }

        // A disabled controller feeds no actions and never becomes the last active one.
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (!value && ReInput.controllers.GetLastActiveController() == this) ReInput.controllers.fallBack = true;
            }
        }
    }

    public sealed class Keyboard : Controller { internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { } }

    public sealed class Mouse : Controller { internal Mouse() : base(0, "Mouse", ControllerType.Mouse) { } }

    // Host-facing: the host presses buttons and moves axes, by name (Data/RewiredActions.json) or index.
    public sealed class Joystick : Controller
    {
        internal readonly bool[] buttons = new bool[ReInput.joystickButtonNames.Length];
        internal readonly float[] axes = new float[ReInput.joystickAxisNames.Length];

        internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick) { }

        // -1 when the joystick has no element of that name.
        public static int AxisIndex(string name) { return Array.FindIndex(ReInput.joystickAxisNames, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)); }

        public void SetButton(string buttonName, bool pressed) { SetButton(ReInput.Index(ReInput.joystickButtonNames, buttonName), pressed); }
        public void SetButton(int index, bool pressed)
        {
            if (pressed && !buttons[index]) ReInput.controllers.SetActive(this);
            buttons[index] = pressed;
        }

        public void SetAxis(string axisName, float value) { SetAxis(ReInput.Index(ReInput.joystickAxisNames, axisName), value); }
        public void SetAxis(int index, float value)
        {
            value = Mathf.Clamp(value, -1f, 1f);
            if (Mathf.Abs(value) >= 0.5f && Mathf.Abs(axes[index]) < 0.5f) ReInput.controllers.SetActive(this);
            axes[index] = value;
        }
    }

    public sealed class ControllerHelper
    {
        public readonly Keyboard Keyboard = new Keyboard();
        public readonly Mouse Mouse = new Mouse();
        internal readonly List<Joystick> joysticks = new List<Joystick>();
        Controller lastActive, lastKeyboardOrMouse;
        ActiveControllerChangedDelegate changed;
        internal bool fallBack;
        Vector3 lastMousePosition;
        bool seenMouse;
        bool[] keysHeld;
        static KeyCode[] keyboardKeys;

        internal ControllerHelper() { lastActive = lastKeyboardOrMouse = Mouse; }

        public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }

        public int GetControllerCount(ControllerType type) { return GetControllers(type).Length; }

        public Controller[] GetControllers(ControllerType type)
        {
            switch (type)
            {
                case ControllerType.Keyboard: return new Controller[] { Keyboard };
                case ControllerType.Mouse: return new Controller[] { Mouse };
                case ControllerType.Joystick: return joysticks.ToArray();
                default: return new Controller[0];
            }
        }

        public Controller GetLastActiveController() { return lastActive; }

        public void AddLastActiveControllerChangedDelegate(ActiveControllerChangedDelegate callback) { changed += callback; }
        public void RemoveLastActiveControllerChangedDelegate(ActiveControllerChangedDelegate callback) { changed -= callback; }

        // Host-facing: plugs a joystick in (enabled, nothing pressed).
        public Joystick PlugJoystick(string name)
        {
            int id = 0;
            while (joysticks.Exists(j => j.id == id)) id++;
            Joystick joystick = new Joystick(id, name);
            joysticks.Add(joystick);
            return joystick;
        }

        internal void SetActive(Controller controller)
        {
            if (!controller.enabled) return;
            if (controller.type != ControllerType.Joystick) lastKeyboardOrMouse = controller;
            if (lastActive == controller) return;
            lastActive = controller;
            changed?.Invoke(controller);
        }

        internal void Reset()
        {
            joysticks.Clear();
            lastActive = lastKeyboardOrMouse = Mouse;
            changed = null;
            fallBack = seenMouse = false;
            keysHeld = null;
        }

        // Mouse moved, clicked or scrolled -> Mouse; a key pressed -> Keyboard.
        internal void DetectActivity()
        {
            if (keyboardKeys == null)
            {
                List<KeyCode> keys = new List<KeyCode>();
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                {
                    string n = k.ToString();
                    if (k != KeyCode.None && !n.StartsWith("Mouse") && !n.StartsWith("Joystick") && !keys.Contains(k)) keys.Add(k);
                }
                keyboardKeys = keys.ToArray();
            }
            if (keysHeld == null) keysHeld = new bool[keyboardKeys.Length];
            bool keyPressed = false;
            for (int i = 0; i < keyboardKeys.Length; i++)
            {
                bool held = Input.GetKey(keyboardKeys[i]) || Input.GetKeyDown(keyboardKeys[i]);
                if (held && !keysHeld[i]) keyPressed = true;
                keysHeld[i] = held;
            }
            Vector3 mouse = Input.mousePosition;
            bool mouseActive = seenMouse && mouse != lastMousePosition || Input.mouseScrollDelta != Vector2.zero;
            for (int b = 0; b < 3; b++) mouseActive |= Input.GetMouseButtonDown(b);
            lastMousePosition = mouse;
            seenMouse = true;
            if (fallBack)
            {
                fallBack = false;
                if (!lastActive.enabled || (lastActive is Joystick j && !joysticks.Contains(j))) SetActive(lastKeyboardOrMouse);
            }
            if (keyPressed) SetActive(Keyboard);
            if (mouseActive) SetActive(Mouse);
        }
    }
}
