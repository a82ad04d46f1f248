/*
 * Holds a wait action's frame count and whether the wait has begun. It can snapshot and restore
 * these values together with the base fields.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public class WaitBattleActionData : BattleActionData
    {
        public int WaitFrames;
        public bool StartedWaiting = false;
        public override BattleActionData GetSnapshot()
        {
            var snapshot = new WaitBattleActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished,
                WaitFrames = WaitFrames,
                StartedWaiting = StartedWaiting
            };
            return snapshot;
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            // Only a wait snapshot is applied. Any other type leaves the count and the flag as
            // they are.
            if (snapshot is not WaitBattleActionData data) return;

            TotalFrames = snapshot.TotalFrames;
            Finished = snapshot.Finished;
            WaitFrames = data.WaitFrames;
            StartedWaiting = data.StartedWaiting;
        }
    }
}
