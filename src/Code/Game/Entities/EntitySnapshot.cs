using Code.OfficeGame.BattleMode.Actions;
using UnityEngine;

namespace Code.Game.Entities
{
    /// <summary>
    /// A copy of an entity's animator, health, movement and motor pose, taken and restored by
    /// EntityProperties.
    /// </summary>
    public struct EntitySnapshot
    {
        public AnimatorSnapshot Animator;
        public EntityHealthSnapshot Health;
        public MovementControllerSnapshot MovementController;
        public Vector3 MotorPosition;
        public Quaternion MotorRotation;
    }
}
