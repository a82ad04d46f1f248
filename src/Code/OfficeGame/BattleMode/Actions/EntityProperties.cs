/*
 * Central point for a battle entity's components. Awake caches the movement controller, motor, hit
 * boxes, health and preview visuals found on the same object, and the class also exposes team,
 * action types and active effects. It copies the animator object's pose into the motor and takes
 * or restores an EntitySnapshot of the animator, health, movement and motor pose.
 */
using System.Collections.Generic;
using Code.Game.Entities;
using Code.Game.Gameplay.Player;
using Code.Game.OfficeGame.Entities;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Effects;
using Code.OfficeGame.BattleMode.Health;
using Code.OfficeGame.BattleMode.HitBoxes;
using KinematicCharacterController;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class EntityProperties : MonoBehaviour
    {
        public Animator animator;
        public List<BattleActionType> battleActionTypes = new();

        [SerializeField]
        private TeamData teamData = new();

        public TeamData TeamData => teamData;
        public List<Effect> Effects { get; } = new();
        public MovementController MovementController { get; private set; }
        public KinematicCharacterMotor KinematicCharacterMotor { get; private set; }
        public EntityHitBoxes EntityHitBoxes { get; private set; }
        public EntityHealth EntityHealth { get; private set; }
        public EntityPreviewVisuals EntityPreviewVisuals { get; private set; }

        /// <summary>
        /// These properties are null until this Awake runs, and stay null for any component missing
        /// from the object.
        /// </summary>
        private void Awake()
        {
            MovementController = GetComponent<MovementController>();
            KinematicCharacterMotor = GetComponent<KinematicCharacterMotor>();
            EntityHitBoxes = GetComponent<EntityHitBoxes>();
            EntityHealth = GetComponent<EntityHealth>();
            EntityPreviewVisuals = GetComponent<EntityPreviewVisuals>();
        }

        /// <summary>
        /// Copies the animator object's world position and rotation into the motor, so the
        /// character takes the pose the model has reached.
        /// </summary>
        public void SyncRootMotionToMotor(bool resetAnimatorPosition)
        {
            var model = animator.transform;
            KinematicCharacterMotor.SetPositionAndRotation(model.position, model.rotation);
            if (resetAnimatorPosition)
                animator.ResetAnimatorPosition();
        }

        /// <summary>
        /// Uses the motor's transient pose, the same values that SetPositionAndRotation writes
        /// during RestoreSnapshot.
        /// </summary>
        public EntitySnapshot GetSnapshot() => new()
        {
            Animator = animator.GetSnapshot(),
            Health = EntityHealthSnapshot.GetSnapshot(EntityHealth),
            MovementController = MovementControllerSnapshot.GetSnapshot(MovementController),
            MotorPosition = KinematicCharacterMotor.TransientPosition,
            MotorRotation = KinematicCharacterMotor.TransientRotation
        };

        /// <summary>
        /// Restores the same four parts that GetSnapshot captures, starting with the motor pose.
        /// </summary>
        public void RestoreSnapshot(EntitySnapshot snapshot)
        {
            KinematicCharacterMotor.SetPositionAndRotation(snapshot.MotorPosition, snapshot.MotorRotation);
            animator.RestoreSnapshot(snapshot.Animator);
            snapshot.Health.RestoreSnapshot(EntityHealth);
            snapshot.MovementController.RestoreSnapshot(MovementController);
        }
    }
}
