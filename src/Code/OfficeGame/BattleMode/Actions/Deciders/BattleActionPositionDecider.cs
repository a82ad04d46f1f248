/*
 * Lets the player pick a target position and facing for a battle action by aiming the camera.
 * MountDecider binds input handlers and takes two markers from the MarkerManager. GetDecision then
 * waits each Update until a Select, Confirm or Cancel handler cancels its token, and returns the
 * stored position, rotation and result code. Mark raycasts along the camera's forward ray to move
 * the preview marker or, while ChangeRotation is held, to turn both markers. UnmountDecider
 * unbinds the handlers and releases the markers, so mount and unmount are meant to be paired.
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
    public class BattleActionPositionDecider : BattleActionDecider
    {
        private CameraStateMachine _cameraStateMachine;
        private IInputService _inputService;

        private Vector3 _targetPosition;
        private Quaternion _targetRotation;
        private LayerMask _navMeshMask;
        private CancellationTokenSource _waitForEnterTokenSource;
        private BattleActionDecisionResultCode _decisionResultCode;
        private MarkerManager _markerManager;
        private PlayerDecisionMarker _playerDecisionMarker;
        private PlayerDecisionMarker _playerLockedDecisionMarker;
        /// <summary>
        /// True between the ChangeRotation performed and cancelled callbacks; it switches
        /// MarkPosition from moving the marker to rotating it.
        /// </summary>
        private bool _rotationChanging = false;

        /// <summary>
        /// A one-slot buffer, so RaycastNonAlloc records at most one hit and allocates nothing per
        /// call.
        /// </summary>
        private RaycastHit[] _hitBuffer = new RaycastHit[1];

        /// <summary>
        /// Last point the camera ray hit while not rotating; Vector3.zero is treated as no point
        /// yet, and the value is kept across mounts.
        /// </summary>
        private Vector3 _lastViewedPosition = Vector3.zero;

        public BattleActionPositionDecider(CameraStateMachine cameraStateMachine, IInputService inputService,
            MarkerManager markerManager)
        {
            _markerManager = markerManager;
            _cameraStateMachine = cameraStateMachine;
            _inputService = inputService;
            // Raycasts in MarkPosition only hit colliders on the Environment layer.
            _navMeshMask = LayerMask.GetMask("Environment");
        }

        public override DeciderType DeciderType => DeciderType.Position;

        public override async UniTask<BattleActionDecisionResult> GetDecision()
        {
            // Mounting is required because the result depends on the handlers and markers set up
            // in MountDecider.
            if (!IsMounted) throw new Exception("Decider is not mounted");

            _waitForEnterTokenSource = new CancellationTokenSource();
            // Stays Deciding if SelectPosition ends the wait, since only the Confirm and Cancel
            // handlers overwrite it.
            _decisionResultCode = BattleActionDecisionResultCode.Deciding;

            // Completes when the Select, Confirm or Cancel handler cancels the token;
            // SuppressCancellationThrow turns that cancellation into a normal return instead of an
            // exception.
            await UniTask.WaitUntilCanceled(_waitForEnterTokenSource.Token, PlayerLoopTiming.Update)
                .SuppressCancellationThrow();
            // With the source nulled, later Select, Confirm or Cancel presses reach only the
            // null-conditional Cancel calls and cancel nothing.
            _waitForEnterTokenSource.Dispose();
            _waitForEnterTokenSource = null;

            return new PositionBattleActionDeciderResult()
                { ResultCode = _decisionResultCode, Position = _targetPosition, Rotation = _targetRotation };
        }

        public override void UnmountDecider()
        {
            // Returning early when not mounted keeps the markers from being released twice.
            if (!IsMounted) return;

            _playerDecisionMarker.Toggle(false);
            _markerManager.ReleaseMarkerInstance(_playerDecisionMarker);
            _markerManager.ReleaseMarkerInstance(_playerLockedDecisionMarker);


            // Removes each handler registered in MountDecider, using the same input group and
            // action ids.
            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.ChangeRotation,
                ActivateRotationChange);
            _inputService.UnbindActionCancelled(InputGroupType.Decider, (int)InputContrActionType.ChangeRotation,
                DeactivateRotationChange);

            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Select,
                SelectPosition);

            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Confirm,
                ConfirmPosition);

            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Cancel,
                CancelPosition);

            _inputService.UnbindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Mark,
                MarkPosition);

            IsMounted = false;
        }

        private void ActivateRotationChange(InputAction.CallbackContext obj)
        {
            _rotationChanging = true;
        }

        private void DeactivateRotationChange(InputAction.CallbackContext obj)
        {
            _rotationChanging = false;
        }

        public override void MountDecider(EntityProperties entityProperties)
        {
            // Skipping a second mount avoids binding the handlers twice and taking extra marker
            // instances.
            if (IsMounted) return;

            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.ChangeRotation,
                ActivateRotationChange);
            _inputService.BindActionCancelled(InputGroupType.Decider, (int)InputContrActionType.ChangeRotation,
                DeactivateRotationChange);

            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Select, SelectPosition);

            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Confirm,
                ConfirmPosition);

            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Cancel, CancelPosition);

            _inputService.BindActionPerformed(InputGroupType.Decider, (int)InputContrActionType.Mark, MarkPosition);

            // The locked marker shows the selected position; the other follows the camera ray and
            // is shown right away.
            _playerLockedDecisionMarker = _markerManager.GetMarkerInstance();
            _playerDecisionMarker = _markerManager.GetMarkerInstance();

            _playerDecisionMarker.Toggle(true);

            // Facing resets on each mount, but the target and last viewed positions keep their
            // earlier values.
            _targetRotation = Quaternion.identity;

            IsMounted = true;
        }

        private void CancelPosition(InputAction.CallbackContext obj)
        {
            _decisionResultCode = BattleActionDecisionResultCode.CancelDecision;
            _waitForEnterTokenSource?.Cancel();
        }

        private void ConfirmPosition(InputAction.CallbackContext input)
        {
            _decisionResultCode = BattleActionDecisionResultCode.Decided;
            _waitForEnterTokenSource?.Cancel();
        }

        private void MarkPosition(InputAction.CallbackContext input)
        {
            var cameraPosition = _cameraStateMachine.Camera.transform.position;
            var forward = _cameraStateMachine.Camera.transform.forward;

            // Casts from the camera position along its forward direction with unlimited range.
            var hitBufferCount =
                Physics.RaycastNonAlloc(cameraPosition, forward, _hitBuffer, Mathf.Infinity, _navMeshMask);

            // With no hit, both markers and all stored values stay unchanged.
            if (hitBufferCount == 0) return;

            RaycastHit hit = _hitBuffer[0];
            if (!_rotationChanging)
            {
                _playerDecisionMarker.MoveMarker(hit.point);
                _lastViewedPosition = hit.point;
            }
            else
            {
                // Rotation needs an earlier viewed point; with none, holding ChangeRotation has no
                // effect.
                if (_lastViewedPosition != Vector3.zero)
                {
                    var direction = hit.point - _lastViewedPosition;
                    // Dropping the height keeps the facing level. Example: last point (1,0,1) and
                    // hit (1,2,4) give direction (0,0,3), normalized to (0,0,1), so both markers
                    // face +Z.
                    direction.y = 0;
                    _targetRotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
                    _playerDecisionMarker.transform.rotation = _targetRotation;
                    _playerLockedDecisionMarker.transform.rotation = _targetRotation;
                }
            }
        }

        private void SelectPosition(InputAction.CallbackContext input)
        {
            // Uses the point last seen while not rotating, not a new raycast.
            _targetPosition = _lastViewedPosition;
            _playerLockedDecisionMarker.MoveMarker(_targetPosition);
            _playerLockedDecisionMarker.Toggle(true);
            // Ends GetDecision when one is waiting; the result code is left as it was.
            _waitForEnterTokenSource?.Cancel();
        }
    }
}
