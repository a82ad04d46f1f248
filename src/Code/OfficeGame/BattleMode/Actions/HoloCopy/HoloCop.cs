/*
 * Runs a hidden copy of a character as a preview. Snapshot copies the origin motor's pose and the
 * origin animator's layer-0 state and VelocityForward onto the copy's own motor and animator.
 * Simulate then activates the copy and, at fixed steps of BattleTimeline.TickDelta, calls the
 * caller's action, advances the animator and steps physics by hand. When the action returns true
 * the copy rewinds to the snapshot, so the preview loops; on cancellation or exit it rewinds once
 * more and is deactivated.
 */
using System;
using System.Threading;
using Code.Game.Gameplay.Player;
using Code.OfficeGame.BattleMode.Timeline;
using Cysharp.Threading.Tasks;
using KinematicCharacterController;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.HoloCopy
{
    public class HoloCop : MonoBehaviour
    {
        private const float SimulationStep = BattleTimeline.TickDelta;

        /// <summary>
        /// Receives the copy and the step length; returning true asks for a rewind to the snapshot.
        /// </summary>
        private Func<HoloCop, float, bool> _action;

        [SerializeField] private MovementController movementController;
        [SerializeField] private KinematicCharacterMotor motor;
        [SerializeField] private KinematicCharacterMotor originMotor;

        [SerializeField] private Animator animator;
        [SerializeField] private Animator originAnimator;

        public MovementController Controller => movementController;
        public Animator Animator => animator;

        private static readonly int VelocityForward = Animator.StringToHash("VelocityForward");

        private Vector3 _initialMotorPosition;
        private Quaternion _initialMotorRotation;

        private int _initialAnimationState;
        private float _initialNormalizedTime;

        private void Snapshot()
        {
            _initialMotorPosition = originMotor.TransientPosition;
            _initialMotorRotation = originMotor.TransientRotation;
            motor.SetPositionAndRotation(_initialMotorPosition, _initialMotorRotation, true);

            // Only layer 0 and the VelocityForward parameter are copied from the original.
            var stateInfo = originAnimator.GetCurrentAnimatorStateInfo(0);
            _initialAnimationState = stateInfo.shortNameHash;
            _initialNormalizedTime = stateInfo.normalizedTime;

            animator.SetFloat(VelocityForward, originAnimator.GetFloat(VelocityForward));
            animator.Play(_initialAnimationState, 0, _initialNormalizedTime);
            // Update(0) applies the Play immediately without advancing time.
            animator.Update(0);
        }

        private void ReturnToSnapshot()
        {
            animator.Play(_initialAnimationState, 0, _initialNormalizedTime);
            animator.Update(0);
            // Clears any offset the animator's own transform picked up during stepping.
            animator.transform.localPosition = Vector3.zero;
            animator.transform.localRotation = Quaternion.identity;

            motor.SetPositionAndRotation(_initialMotorPosition, _initialMotorRotation, true);

            // Pushes the moved transforms into the physics scene before the next step.
            Physics.SyncTransforms();
        }

        public async UniTask Simulate(Func<HoloCop, float, bool> action, CancellationToken ctx)
        {
            _action = action;

            float accumulator = 0;

            Snapshot();

            try
            {
                gameObject.SetActive(true);
                while (!ctx.IsCancellationRequested)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update, ctx);

                    // Unscaled time lets the preview advance even when time scale is zero; a frame
                    // worth 2.5 steps runs two steps and carries half a step over.
                    accumulator += Time.unscaledDeltaTime;

                    while (accumulator >= SimulationStep)
                    {
                        accumulator -= SimulationStep;
                        // Leaving here still runs the finally block, so the copy is rewound and
                        // hidden.
                        if (_action == null) return;

                        var result = _action(this, SimulationStep);
                        animator.Update(SimulationStep);
                        // Physics.Simulate steps the whole physics scene, not only this copy.
                        Physics.Simulate(SimulationStep);
                        Physics.SyncTransforms();

                        if (result) ReturnToSnapshot();
                    }
                }
            }
            finally
            {
                ReturnToSnapshot();
                gameObject.SetActive(false);
            }
        }
    }
}
