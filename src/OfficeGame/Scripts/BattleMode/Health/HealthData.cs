/*
 * Serializable max and current health; GameWorld.Fighter sets both to the same value.
 */
using System;

namespace Code.OfficeGame.BattleMode.Health
{
    [Serializable]
    public struct HealthData
    {
        public int MaxHealth;
        public int CurrentHealth;
    }
}
