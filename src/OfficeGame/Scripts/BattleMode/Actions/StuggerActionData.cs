/*
 * Holds a stagger action's state: frame progress plus the knockback direction, speed and distance.
 * GetSnapshot copies every field into a new instance. Vector3 is a struct, so the direction is
 * copied by value and the snapshot stays independent of later changes. RestoreSnapshot writes all
 * of them back, but only when given the same action type. Any other type leaves this object
 * unchanged.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class StuggerActionData : BattleActionData
    {
        public int CurrentFrame;
        public int TransitionFrames;

        public Vector3 KnockbackDirection;
        public float KnockbackSpeed;
        public float KnockbackDistance;

        public override BattleActionData GetSnapshot()
        {
            var snapshot = new StuggerActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished,
                CurrentFrame = CurrentFrame,
                TransitionFrames = TransitionFrames,
                KnockbackDirection = KnockbackDirection,
                KnockbackSpeed = KnockbackSpeed,
                KnockbackDistance = KnockbackDistance
            };
            return snapshot;
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            // A mismatched snapshot type is silently ignored, so none of the knockback values
            // change.
            if (snapshot is not StuggerActionData data) return;
            
            TotalFrames = data.TotalFrames;
            Finished = data.Finished;
            CurrentFrame = data.CurrentFrame;
            TransitionFrames = data.TransitionFrames;
            KnockbackDirection = data.KnockbackDirection;
            KnockbackSpeed = data.KnockbackSpeed;
            KnockbackDistance = data.KnockbackDistance;
        }
    }
}
