// Stand-in for Unity's Input System (UnityEngine.InputSystem): action maps and actions raised by the host through
// InputSystem.Perform/Cancel("Map/Action", value) the way a device would; only enabled actions with a binding raise their events.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionMap
    {
        internal static readonly List<InputActionMap> All = new();
        private readonly List<InputAction> _actions = new();

        public InputActionMap(string name)
        {
            this.name = name;
            All.Add(this);
        }

        public string name { get; }
        public IReadOnlyList<InputAction> actions => _actions;

        public InputAction AddAction(string name, string binding = null)
        {
            var action = new InputAction(name, this, binding);
            _actions.Add(action);
            return action;
        }

        public InputAction FindAction(string name) =>
            _actions.Find(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));

        public void Enable()
        {
            foreach (var action in _actions)
                action.Enable();
        }

        public void Disable()
        {
            foreach (var action in _actions)
                action.Disable();
        }
    }

    public class InputAction
    {
        private readonly string _binding;

        internal InputAction(string name, InputActionMap map, string binding)
        {
            this.name = name;
            actionMap = map;
            _binding = binding;
        }

        public string name { get; }
        public InputActionMap actionMap { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        internal void Raise(bool perform, object value)
        {
            if (!enabled || _binding == null) return;
            var context = new CallbackContext(this, value);
            (perform ? performed : canceled)?.Invoke(context);
        }

        public readonly struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(InputAction action, object value)
            {
                this.action = action;
                _value = value;
            }

            public InputAction action { get; }
            /// <summary>
            /// In this stub, a stored value of another type gives default. Unity's ReadValue throws
            /// InvalidOperationException when the requested type does not match the control's value
            /// type.
            /// </summary>
            public T ReadValue<T>() where T : struct => _value is T value ? value : default;
        }
    }

    public static class InputSystem
    {
        public static bool Perform(string path, object value = null) => Raise(path, true, value);
        public static bool Cancel(string path) => Raise(path, false, null);
        public static void Reset() => InputActionMap.All.Clear();

        private static bool Raise(string path, bool perform, object value)
        {
            int slash = path.IndexOf('/');
            if (slash < 0) return false;
            string mapName = path.Substring(0, slash), actionName = path.Substring(slash + 1);
            var found = new List<InputAction>();
            foreach (var map in InputActionMap.All.ToArray())
                if (map.name == mapName)
                    foreach (var action in map.actions)
                        if (action.name == actionName)
                            found.Add(action);
            foreach (var action in found)
                action.Raise(perform, value);
            return found.Count > 0;
        }
    }
}
