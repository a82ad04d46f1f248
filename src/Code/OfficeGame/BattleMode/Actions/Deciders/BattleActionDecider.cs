/*
 * Abstract base for battle action deciders: subclasses report a DeciderType, produce a decision
 * asynchronously, and set up or tear down through MountDecider and UnmountDecider, tracking that
 * with IsMounted.
 */
using Cysharp.Threading.Tasks;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public abstract class BattleActionDecider
    {
        protected bool IsMounted;

        public abstract DeciderType DeciderType { get; }

        public abstract UniTask<BattleActionDecisionResult> GetDecision();
        public abstract void UnmountDecider();
        public abstract void MountDecider(EntityProperties entityProperties);
    }
}
