/*
 * Carries one hit: attacker and defender by id and by reference, the damage, the body part struck,
 * and the forced action data and decision result that go with it.
 */
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.HitBoxes;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class EntityAttackedData
    {
        public EntityId AttackerId;
        public EntityId DefenderId;
        public EntityProperties Attacker;
        public EntityProperties Defender;
        public int Damage;
        public HitBoxPartType HitBoxPartType;
        public BattleActionData ForcedActionData;
        public BattleActionDecisionResult ForcedDecisionResult;
    }
}
