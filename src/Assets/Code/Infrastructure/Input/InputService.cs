/*
 * Builds one input action map per entry of MapActions, with one action for each value of that
 * map's enum, named after the value and bound from Bindings. Callers switch whole maps on and off
 * with EnableMap and DisableMap. They attach performed or canceled callbacks either by map and
 * enum value or by input group and int; the group is turned into its map through GroupMaps and the
 * int into that map's enum value. Actions raise nothing until their map is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace Code.Infrastructure.Input
{
    public class InputService : IInputService
    {
        /// <summary>
        /// Each map's enum type decides which actions it gets, and the enum value names become the
        /// action names.
        /// </summary>
        private static readonly Dictionary<ActionMappings, Type> MapActions = new()
        {
            { ActionMappings.Debug, typeof(DebugKeys) },
            { ActionMappings.BattleMode, typeof(InputContrActionType) }
        };

        /// <summary>
        /// Only Decider has a map, so any other group ends in a KeyNotFoundException in Find.
        /// </summary>
        private static readonly Dictionary<InputGroupType, ActionMappings> GroupMaps = new()
        {
            { InputGroupType.Decider, ActionMappings.BattleMode }
        };

        private static readonly Dictionary<Enum, string> Bindings = new()
        {
            { DebugKeys.Idle, "<Keyboard>/f1" },
            { InputContrActionType.ChangeRotation, "<Mouse>/rightButton" },
            { InputContrActionType.Select, "<Mouse>/leftButton" },
            { InputContrActionType.Confirm, "<Keyboard>/enter" },
            { InputContrActionType.Cancel, "<Keyboard>/escape" },
            { InputContrActionType.Mark, "<Pointer>/delta" }
        };

        private readonly Dictionary<ActionMappings, InputActionMap> _maps = new();

        public InputService()
        {
            foreach (var (mapping, actions) in MapActions)
            {
                var map = new InputActionMap(mapping.ToString());
                foreach (Enum action in Enum.GetValues(actions))
                    map.AddAction(action.ToString(), binding: Bindings[action]);
                _maps[mapping] = map;
            }
        }

        public void EnableMap(ActionMappings map) => _maps[map].Enable();

        public void DisableMap(ActionMappings map) => _maps[map].Disable();

        public void BindActionPerformed(ActionMappings map, Enum action, Action<InputAction.CallbackContext> callback) =>
            Find(map, action).performed += callback;

        /// <summary>
        /// Removes only a delegate equal to the one that was bound; a new lambda with the same body
        /// does not match.
        /// </summary>
        public void UnbindActionPerformed(ActionMappings map, Enum action, Action<InputAction.CallbackContext> callback) =>
            Find(map, action).performed -= callback;

        public void BindActionPerformed(InputGroupType group, int action, Action<InputAction.CallbackContext> callback) =>
            Find(group, action).performed += callback;

        public void UnbindActionPerformed(InputGroupType group, int action, Action<InputAction.CallbackContext> callback) =>
            Find(group, action).performed -= callback;

        public void BindActionCancelled(InputGroupType group, int action, Action<InputAction.CallbackContext> callback) =>
            Find(group, action).canceled += callback;

        public void UnbindActionCancelled(InputGroupType group, int action, Action<InputAction.CallbackContext> callback) =>
            Find(group, action).canceled -= callback;

        private InputAction Find(ActionMappings map, Enum action) => _maps[map].FindAction(action.ToString());

        /// <summary>
        /// The int is read as a value of the map's enum type: for Decider it becomes an
        /// InputContrActionType and is looked up by its name in the BattleMode map. An int with no
        /// named member turns into a digit string and finds no action.
        /// </summary>
        private InputAction Find(InputGroupType group, int action)
        {
            var map = GroupMaps[group];
            return Find(map, (Enum)Enum.ToObject(MapActions[map], action));
        }
    }
}
