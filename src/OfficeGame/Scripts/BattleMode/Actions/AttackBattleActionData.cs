/*
 * Holds an attack action's frame progress. It can copy itself into a new snapshot object and later
 * take those values back, so an attack's state can be saved and restored.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public class AttackBattleActionData : BattleActionData
    {
        public int CurrentFrame;
        public int TransitionFrames;
        
        public override BattleActionData GetSnapshot()
        {
            var snapshot = new AttackBattleActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished,
                CurrentFrame = CurrentFrame,
                TransitionFrames = TransitionFrames
            };
            return snapshot;
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            // A snapshot of any other action type is ignored, and this instance keeps its current
            // values.
            if (snapshot is not AttackBattleActionData data) return;
            
            TotalFrames = data.TotalFrames;
            Finished = data.Finished;
            CurrentFrame = data.CurrentFrame;
            TransitionFrames = data.TransitionFrames;
        }
    }
}
