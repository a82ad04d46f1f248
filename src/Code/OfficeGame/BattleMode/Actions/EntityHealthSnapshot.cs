/*
 * Saves an EntityHealth's current HealthData value into a struct so that RestoreSnapshot can later
 * write it back through SetHealthData.
 */
using Code.OfficeGame.BattleMode.Health;

namespace Code.OfficeGame.BattleMode.Actions
{
    public struct EntityHealthSnapshot
    {
        public HealthData HealthData;

        public static EntityHealthSnapshot GetSnapshot(EntityHealth entityHealth)
        {
            return new EntityHealthSnapshot { HealthData = entityHealth.HealthData.CurrentValue };
        }

        public void RestoreSnapshot(EntityHealth entityHealth)
        {
            entityHealth.SetHealthData(HealthData);
        }
    }
}
