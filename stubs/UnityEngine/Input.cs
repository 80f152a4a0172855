// Stand-in for Unity's legacy Input class and for the Input System package (InputSystem.actions,
// InputActionAsset read from the .inputactions format, InputAction): both read the keys and mouse
// movement that the host gives through EngineLoop.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only these keys exist here, while Unity's KeyCode has many more, such as digits, arrow keys
    /// and mouse buttons.
    /// </summary>
    public enum KeyCode
    {
        None, Tab, Space, LeftShift, LeftControl,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static Vector2 mouseDelta;

        static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
        {
            ["tab"] = KeyCode.Tab, ["space"] = KeyCode.Space, ["left shift"] = KeyCode.LeftShift, ["leftshift"] = KeyCode.LeftShift,
            ["left ctrl"] = KeyCode.LeftControl, ["leftctrl"] = KeyCode.LeftControl, ["shift"] = KeyCode.LeftShift, ["ctrl"] = KeyCode.LeftControl,
        };

        /// <summary>"tab", "left shift", "w", or an Input System key name such as "leftShift".</summary>
        public static KeyCode KeyFromName(string name)
        {
            string key = name.ToLowerInvariant();
            if (names.TryGetValue(key, out KeyCode code)) return code;
            return key.Length == 1 && key[0] >= 'a' && key[0] <= 'z' ? KeyCode.A + (key[0] - 'a') : KeyCode.None;
        }

        internal static void Press(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        internal static void Release(KeyCode key) => held.Remove(key);

        internal static void EndFrame()
        {
            down.Clear();
            mouseDelta = Vector2.zero;
        }

        internal static void Clear()
        {
            held.Clear();
            EndFrame();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(string name) => down.Contains(KeyFromName(name));

        /// <summary>
        /// Only W, A, S and D feed Horizontal and Vertical here, not the arrow keys of Unity's
        /// default axes, and an unknown axis gives 0 instead of the ArgumentException Unity throws.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse X": return mouseDelta.x;
                case "Mouse Y": return mouseDelta.y;
                default: return 0f;
            }
        }
    }
}

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        public static InputActionAsset actions { get; set; }
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputAction> all = new List<InputAction>();

        /// <summary>Reads the maps, actions and bindings of the .inputactions format.</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            using JsonDocument document = JsonDocument.Parse(json);
            foreach (JsonElement map in document.RootElement.GetProperty("maps").EnumerateArray())
            {
                var actions = map.GetProperty("actions").EnumerateArray()
                    .Select(a => new InputAction { name = a.GetProperty("name").GetString() }).ToList();
                foreach (JsonElement binding in map.GetProperty("bindings").EnumerateArray())
                {
                    InputAction action = actions.FirstOrDefault(a => a.name == binding.GetProperty("action").GetString());
                    bool isComposite = binding.TryGetProperty("isComposite", out JsonElement c) && c.GetBoolean();
                    if (action == null || isComposite) continue;
                    string part = binding.TryGetProperty("isPartOfComposite", out JsonElement p) && p.GetBoolean()
                        ? binding.GetProperty("name").GetString() : null;
                    action.bindings.Add((binding.GetProperty("path").GetString(), part));
                }
                asset.all.AddRange(actions);
            }
            return asset;
        }

        /// <summary>
        /// Only a bare action name matches here, while the Input System also accepts "map/action"
        /// paths and action ids.
        /// </summary>
        public InputAction FindAction(string actionNameOrId) => all.FirstOrDefault(a => a.name == actionNameOrId);
    }

    public class InputAction
    {
        public string name { get; internal set; }
        internal readonly List<(string path, string part)> bindings = new List<(string, string)>();

        static KeyCode Key(string path) =>
            path.StartsWith("<Keyboard>/") ? Input.KeyFromName(path.Substring("<Keyboard>/".Length)) : KeyCode.None;

        public T ReadValue<T>() where T : struct
        {
            Vector2 value = Vector2.zero;
            foreach (var (path, part) in bindings)
            {
                if (path == "<Mouse>/delta") { value += Input.mouseDelta; continue; }
                if (!Input.GetKey(Key(path))) continue;
                switch (part)
                {
                    case "up": value += new Vector2(0, 1); break;
                    case "down": value += new Vector2(0, -1); break;
                    case "left": value += new Vector2(-1, 0); break;
                    case "right": value += new Vector2(1, 0); break;
                }
            }
            if (bindings.Any(b => b.part != null)) value = value.normalized;
            return (T)(object)value;
        }

        public bool IsPressed() => bindings.Any(b => Input.GetKey(Key(b.path)));

        /// <summary>Went down this frame.</summary>
        public bool triggered => bindings.Any(b => Input.GetKeyDown(Key(b.path)));
    }
}
