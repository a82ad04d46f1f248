/*
 * Plays a stagger on an entity for a fixed number of frames while pushing it along a knockback
 * direction. MountAndGetFrames copies TotalFrames and TransitionFrames from the single Stugger
 * config. The knockback speed, distance and direction are read from the StuggerActionData that
 * Tick receives; they are not set here.
 */
using System.Linq;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionStugger : BattleAction
    {
        private static readonly int EntryStateHash = Animator.StringToHash("WalkBlend");
        private readonly BattleActionParameters _parameters;

        public BattleActionStugger(MultipleConfig<BattleActionParameters> parameters)
        {
            _parameters = parameters.Configs.Single(x => x.ActionType == ActionType);
        }

        public override BattleActionType ActionType => BattleActionType.Stugger;
        public override DeciderType DeciderType => DeciderType.AsIs;

        public override BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result) =>
            new StuggerActionData { TotalFrames = _parameters.TotalFrames, TransitionFrames = _parameters.TransitionFrames };

        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            var data = (StuggerActionData)battleActionData;
            var motor = entity.KinematicCharacterMotor;

            // The stagger animation starts on the first tick only, which is detected by
            // CurrentFrame still being 0.
            if (data.CurrentFrame == 0)
                entity.animator.CrossFadeInFixedTime(_parameters.StateHash, _parameters.TransitionFrames * BattleTimeline.TickDelta);

            float travelled = data.CurrentFrame * data.KnockbackSpeed * tickDelta;
            // The distance covered so far is derived from the frame count, assuming a constant
            // tickDelta, and the last step is clipped to what remains. With speed 2, tickDelta 0.1
            // and distance 0.5, frames 0 and 1 move 0.2 each, frame 2 moves 0.1 and later frames
            // move nothing.
            float step = Mathf.Min(data.KnockbackSpeed * tickDelta, data.KnockbackDistance - travelled);
            if (step > 0f)
                motor.SetPosition(motor.TransientPosition + data.KnockbackDirection * step);

            data.CurrentFrame++;
            // With the config's 20 TotalFrames the action finishes on the 20th tick; a TotalFrames
            // of 0 finishes after the first.
            if (data.CurrentFrame >= data.TotalFrames)
            {
                entity.animator.Play(EntryStateHash, 0, 0f);
                data.Finished = true;
            }
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result)
        {
        }
    }
}
