/*
 * Lets the player pick a facing for an entity during a battle turn. MountDecider binds four
 * decider input actions, takes two markers from the MarkerManager and records the entity's current
 * position and rotation; UnmountDecider hides and releases the markers and unbinds the same four
 * handlers. While mounted, MarkPosition aims a marker where the camera looks and computes a flat
 * rotation toward it. GetDecision, which needs the decider mounted, waits until Select, Confirm or
 * Cancel cancels its token, then returns the result code and rotation those handlers left in the
 * shared fields.
 */
using System;
using System.Threading;
using Code.Game.Gameplay.Player;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Input;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Marker;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public class RotationBattleActionDecider : BattleActionDecider
    {
        private CameraStateMachine _cameraStateMachine;
        private IInputService _inputService;

        private Quaternion _targetRotation;
        private Quaternion _chosenRotation;
        private LayerMask _navMeshMask;
        private CancellationTokenSource _waitForEnterTokenSource;
        private BattleActionDecisionResultCode _decisionResultCode;
        private MarkerManager _markerManager;
        private PlayerDecisionMarker _playerDecisionMarker;
        private PlayerDecisionMarker _playerLockedDecisionMarker;
        private Vector3 _entityPosition;

        /// <summary>
        /// One-slot buffer, so RaycastNonAlloc reports at most one hit and allocates nothing on
        /// each press.
        /// </summary>
        private RaycastHit[] _hitBuffer = new RaycastHit[1];

        public RotationBattleActionDecider(CameraStateMachine cameraStateMachine, IInputService inputService,
            MarkerManager markerManager)
        {
            _markerManager = markerManager;
            _cameraStateMachine = cameraStateMachine;
            _inputService = inputService;
            // Only the Environment layer is hit by the mark raycast.
            _navMeshMask = LayerMask.GetMask("Environment");
        }

        public override DeciderType DeciderType => DeciderType.Rotation;

        public override async UniTask<BattleActionDecisionResult> GetDecision()
        {
            if (!IsMounted) throw new Exception("Decider is not mounted");

            // A fresh token on each call; the Select, Confirm and Cancel handlers cancel it to end
            // the wait.
            _waitForEnterTokenSource = new CancellationTokenSource();
            _decisionResultCode = BattleActionDecisionResultCode.Deciding;

            // Cancellation is the normal way out here, so it is turned into a plain return instead
            // of an exception.
            await UniTask.WaitUntilCanceled(_waitForEnterTokenSource.Token, PlayerLoopTiming.Update)
                .SuppressCancellationThrow();
            _waitForEnterTokenSource.Dispose();
            _waitForEnterTokenSource = null;

            // default(Quaternion) is all zeros, not identity, so this detects that Select never
            // ran; the last marked rotation, or the starting one, is used instead.
            if (_chosenRotation.Equals(default(Quaternion))) _chosenRotation = _targetRotation;

            return new RotationBattleActionDeciderResult()
                { ResultCode = _decisionResultCode, Rotation = _chosenRotation };
        }

        public override void UnmountDecider()
        {
            if (!IsMounted) return;

            _playerDecisionMarker.Toggle(false);
            _markerManager.ReleaseMarkerInstance(_playerDecisionMarker);
            _playerLockedDecisionMarker.Toggle(false);
            _markerManager.ReleaseMarkerInstance(_playerLockedDecisionMarker);

            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Select,
                SelectRotation);

            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Confirm,
                ConfirmRotation);

            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Cancel,
                CancelRotation);

            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Mark,
                MarkPosition);

            IsMounted = false;
        }

        public override void MountDecider(EntityProperties entityProperties)
        {
            if (IsMounted) return;

            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Select,
                SelectRotation);
            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Confirm,
                ConfirmRotation);
            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Cancel,
                CancelRotation);
            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Mark,
                MarkPosition);

            // The locked marker stays hidden until SelectRotation shows it.
            _playerLockedDecisionMarker = _markerManager.GetMarkerInstance();
            _playerDecisionMarker = _markerManager.GetMarkerInstance();

            _playerDecisionMarker.Toggle(true);

            // Starting from the motor's current rotation, so confirming without marking keeps the
            // present facing.
            _targetRotation = entityProperties.KinematicCharacterMotor.TransientRotation;
            // Cleared so a choice from an earlier mount cannot carry into this decision.
            _chosenRotation = default;
            _entityPosition = entityProperties.KinematicCharacterMotor.TransientPosition;

            IsMounted = true;
        }

        private void CancelRotation(InputAction.CallbackContext obj)
        {
            // The code is set before cancelling so GetDecision reads it once its wait ends.
            _decisionResultCode = BattleActionDecisionResultCode.CancelDecision;
            _waitForEnterTokenSource?.Cancel();
        }

        private void ConfirmRotation(InputAction.CallbackContext input)
        {
            _decisionResultCode = BattleActionDecisionResultCode.Decided;
            _waitForEnterTokenSource?.Cancel();
        }

        private void MarkPosition(InputAction.CallbackContext input)
        {
            var cameraPosition = _cameraStateMachine.Camera.transform.position;
            var forward = _cameraStateMachine.Camera.transform.forward;

            var hitBufferCount =
                Physics.RaycastNonAlloc(cameraPosition, forward, _hitBuffer, Mathf.Infinity, _navMeshMask);

            // A zero entity position is treated as not set, and the press is ignored.
            if (hitBufferCount == 0 || _entityPosition == Vector3.zero) return;

            RaycastHit hit = _hitBuffer[0];

            Vector3 lookPoint = hit.point;
            // Flattening the hit point to the entity's height keeps the rotation a pure turn about
            // the vertical axis; entity at (0,1,0) and hit at (3,0,4) give direction (3,0,4),
            // normalized to (0.6,0,0.8).
            lookPoint.y = _entityPosition.y;
            var direction = lookPoint - _entityPosition;
            _targetRotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
            _playerDecisionMarker.transform.rotation = _targetRotation;
            _playerDecisionMarker.transform.position = hit.point;
        }

        private void SelectRotation(InputAction.CallbackContext input)
        {
            // Shows the locked choice at the entity itself, separate from the aiming marker at the
            // hit point.
            _playerLockedDecisionMarker.MoveMarker(_entityPosition);
            _playerLockedDecisionMarker.transform.rotation = _targetRotation;
            _playerLockedDecisionMarker.Toggle(true);
            // Select also ends the wait but leaves the result code unchanged, so GetDecision
            // returns this rotation with the code still Deciding.
            _chosenRotation = _targetRotation;
            _waitForEnterTokenSource?.Cancel();
        }
    }
}
