/*
 * Serializable pair of an entity's team and its enemy decider type, filled by GameWorld.Fighter.
 */
using System;
using Code.OfficeGame.BattleMode.Actions.AI;

namespace Code.Game.OfficeGame.Entities
{
    [Serializable]
    public class TeamData
    {
        public EntityTeam Team;
        public EnemyDeciderTypes DeciderType;
    }
}
