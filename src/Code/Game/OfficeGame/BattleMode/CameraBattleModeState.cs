/*
 * Camera state for battle. On entry it places the main camera at a fixed offset from the first
 * Good-team entity, aims it there, and binds the Decider Mark action to turning the view in place.
 * Turning adds pointer deltas to yaw and pitch, keeps pitch between 5 and 89 degrees, and is
 * ignored while battleDeciding is true.
 */
using System.Linq;
using Code.Game.OfficeGame.Entities;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Input;
using Code.Infrastructure.StateMachine;
using Code.OfficeGame.BattleMode.Actions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.Game.OfficeGame.BattleMode
{
    [State(typeof(CameraMode), typeof(CameraStateMachine))]
    public class CameraBattleModeState : BaseState<CameraMode, CameraStateMachine>
    {
        private static readonly Vector3 Offset = new(0f, 6f, -6f);
        private const float DegreesPerPointerUnit = 1f;

        /// <summary>
        /// Set from outside; while true, Turn ignores input.
        /// </summary>
        public bool battleDeciding;

        private float _yaw;
        private float _pitch;

        public CameraBattleModeState(CameraStateMachine context) : base(context)
        {
        }

        public override CameraMode MyState => CameraMode.BattleMode;

        public override UniTask EnterState()
        {
            // First throws InvalidOperationException if no Good-team entity exists.
            var player = Object.FindObjectsByType<EntityProperties>().First(e => e.TeamData.Team == EntityTeam.Good);
            var cameraTransform = Context.Camera.transform;
            cameraTransform.position = player.transform.position + Offset;
            var euler = Quaternion.LookRotation(player.transform.position - cameraTransform.position).eulerAngles;
            (_pitch, _yaw) = (euler.x, euler.y);
            cameraTransform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
            Context.InputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Mark, Turn);
            return UniTask.CompletedTask;
        }

        public override UniTask ExitState()
        {
            Context.InputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Mark, Turn);
            return UniTask.CompletedTask;
        }

        private void Turn(InputAction.CallbackContext context)
        {
            if (battleDeciding) return;

            var delta = context.ReadValue<Vector2>() * DegreesPerPointerUnit;
            _yaw += delta.x;
            // Moving up lowers pitch and tilts the view up: a pitch of 45 with delta.y 50 gives
            // -5, which is clamped to 5.
            _pitch = Mathf.Clamp(_pitch - delta.y, 5f, 89f);
            Context.Camera.transform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
        }
    }
}
