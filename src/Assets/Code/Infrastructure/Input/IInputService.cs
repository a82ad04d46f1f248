/*
 * Turns action maps on and off and attaches callbacks to an action's performed or cancelled phase.
 * Actions are named either by a map and an enum value or by a group and an int, as
 * CameraBattleModeState does by passing (int)InputContrActionType.Mark.
 */
using System;
using UnityEngine.InputSystem;

namespace Code.Infrastructure.Input
{
    public interface IInputService
    {
        void EnableMap(ActionMappings map);
        void DisableMap(ActionMappings map);
        void BindActionPerformed(ActionMappings map, Enum action, Action<InputAction.CallbackContext> callback);
        void UnbindActionPerformed(ActionMappings map, Enum action, Action<InputAction.CallbackContext> callback);
        void BindActionPerformed(InputGroupType group, int action, Action<InputAction.CallbackContext> callback);
        void UnbindActionPerformed(InputGroupType group, int action, Action<InputAction.CallbackContext> callback);
        void BindActionCancelled(InputGroupType group, int action, Action<InputAction.CallbackContext> callback);
        void UnbindActionCancelled(InputGroupType group, int action, Action<InputAction.CallbackContext> callback);
    }
}
