/*
 * Supplies rotation and velocity to the KinematicCharacterMotor on the same object, and registers
 * itself with that motor in Awake. Freeze stops both. Otherwise, velocity is the move input plus
 * an extra velocity that is cleared after one use.
 */
using KinematicCharacterController;
using UnityEngine;

namespace Code.Game.Gameplay.Player
{
    public class MovementController : MonoBehaviour, ICharacterController
    {
        public Vector3 InternalVelocityAdd;
        public Vector3 MoveInputVector;
        public Vector3 LookInputVector;
        public bool Freeze;

        private void Awake()
        {
            GetComponent<KinematicCharacterMotor>().CharacterController = this;
        }

        public void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
        {
            // A zero look vector keeps the current rotation, since it gives no direction to look
            // along.
            if (Freeze || LookInputVector.sqrMagnitude <= 0f) return;

            currentRotation = Quaternion.LookRotation(LookInputVector, Vector3.up);
        }

        public void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
        {
            if (Freeze)
            {
                currentVelocity = Vector3.zero;
                return;
            }

            currentVelocity = MoveInputVector + InternalVelocityAdd;
            InternalVelocityAdd = Vector3.zero;
        }
    }
}
