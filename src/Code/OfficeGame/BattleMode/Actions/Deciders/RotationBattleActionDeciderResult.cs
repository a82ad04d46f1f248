/*
 * Decision result that adds a single target Rotation to the base result.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public class RotationBattleActionDeciderResult : BattleActionDecisionResult
    {
        public Quaternion Rotation;
    }
}
