// Stand-in for Unity's legacy Input and its Input System: the start holds or presses keys and
// controls by name, and the scripts read them as they would read a device.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> _pressed = new HashSet<string>();

        public static bool GetKey(string name) => _pressed.Contains(name);
        public static bool GetKeyDown(string name) => _pressed.Contains(name);

        // Down and held for the next frame.
        public static void Press(string name) => _pressed.Add(name);
        internal static void EndFrame() => _pressed.Clear();
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public class InputAction
    {
        internal static readonly List<InputAction> all = new List<InputAction>();
        readonly string _binding;
        bool _enabled;

        public string name { get; }
        public InputActionType type { get; }
        public event Action<CallbackContext> performed;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            _binding = binding;
            all.Add(this);
        }

        public void Enable() => _enabled = true;
        public void Disable() => _enabled = false;

        public T ReadValue<T>() where T : struct =>
            _enabled && InputSystem.values.TryGetValue(_binding, out var value) && value is T t ? t : default;

        internal void Perform(string path)
        {
            if (_enabled && _binding == path) performed?.Invoke(new CallbackContext());
        }

        public struct CallbackContext { }
    }

    public static class InputSystem
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        // Holds a control, such as "<Joystick>/throttle", at a value.
        public static void Set(string path, object value) => values[path] = value;

        // Presses and releases a button control: its enabled actions are performed.
        public static void Press(string path)
        {
            foreach (var action in InputAction.all.ToArray()) action.Perform(path);
        }
    }
}
