/*
 * Per-action timing asset. The many-flagged Config path lets ConfigLocator report
 * Configs/BattleActions for all of these assets; BattleActionWait requires exactly one asset with
 * its own type.
 */
using Code.Infrastructure.Generators;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    [Config("Configs/BattleActions", true)]
    [CreateAssetMenu(fileName = "BattleActionParameters", menuName = "Configs/BattleActionParameters")]
    public class BattleActionParameters : ScriptableObject
    {
        public BattleActionType ActionType;
        public int TotalFrames;
        public int TransitionFrames;
        public int StateHash;
    }
}
