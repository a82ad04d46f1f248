/*
 * A decision result that carries a chosen position and rotation.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public class PositionBattleActionDeciderResult : BattleActionDecisionResult
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
