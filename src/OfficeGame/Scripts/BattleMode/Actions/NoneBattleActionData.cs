/*
 * Action data for an action that has no state of its own, so only the two base fields are saved
 * and restored.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public class NoneBattleActionData : BattleActionData
    {
        public override BattleActionData GetSnapshot()
        {
            var snapshot = new NoneBattleActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished
            };
            return snapshot;
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            // There is no type check here, so the two base fields are copied from a snapshot of
            // any action type.
            TotalFrames = snapshot.TotalFrames;
            Finished = snapshot.Finished;
        }
    }
}
