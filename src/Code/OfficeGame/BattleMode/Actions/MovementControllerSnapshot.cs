/*
 * Records a MovementController's added internal velocity and its move and look input vectors;
 * RestoreSnapshot writes the same three values back, returning the controller to the captured
 * values.
 */
using Code.Game.Gameplay.Player;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public struct MovementControllerSnapshot
    {
        /// <summary>
        /// Mirrors InternalVelocityAdd.
        /// </summary>
        public Vector3 Velocity;
        public Vector3 LookInput;
        public Vector3 MoveInput;

        public static MovementControllerSnapshot GetSnapshot(MovementController movementController)
        {
            return new MovementControllerSnapshot
            {
                Velocity = movementController.InternalVelocityAdd,
                MoveInput = movementController.MoveInputVector,
                LookInput = movementController.LookInputVector
            };
        }

        public void RestoreSnapshot(MovementController movementController)
        {
            movementController.InternalVelocityAdd = Velocity;
            movementController.MoveInputVector = MoveInput;
            movementController.LookInputVector = LookInput;
        }
    }
}
