/*
 * Checks the snapshot tools used by the battle preview. An animator snapshot must bring back
 * state, transition, parameters and model pose. Action data snapshots must copy deeply and restore
 * only from their own type, and the per-fighter snapshot store must forget fighters with no
 * action. A last test checks BeatNode value equality and EnumUtil's value listing.
 */
using System.Collections.Generic;
using System.Linq;
using Code.Game.Minigames.MusicGame;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Snapshots;
using UnityEngine;
using Xunit;

namespace BattleMode.Tests
{
    public class SnapshotTests
    {
        [Fact]
        public void AnimatorSnapshotRestoresStateTransitionParametersAndModelPose()
        {
            World.Reset();
            var animator = new GameObject("Model").AddComponent<Animator>();
            animator.AddLayer("Idle");
            animator.AddParameter("VelocityForward", AnimatorControllerParameterType.Float);
            animator.AddParameter("Hit", AnimatorControllerParameterType.Trigger);
            animator.Play("Walk", 0, 0.25f);
            // Sets up a half-second fixed-time crossfade to Attack, so the snapshot is taken in
            // the middle of a transition.
            animator.CrossFadeInFixedTime(Animator.StringToHash("Attack"), 0.5f);
            animator.Update(0.1f);
            animator.SetFloat("VelocityForward", 2f);
            animator.SetTrigger("Hit");
            animator.transform.localPosition = new Vector3(0f, 0f, 1f);
            // Taken after 0.1 s of update, with a float set, a trigger set and the model moved.
            var snapshot = animator.GetSnapshot();

            animator.Play("Stagger", 0, 0.9f);
            animator.SetFloat("VelocityForward", 0f);
            animator.ResetTrigger("Hit");
            // Resets the model's local position, so the later check shows the pose comes back from
            // the snapshot.
            animator.ResetAnimatorPosition();
            animator.RestoreSnapshot(snapshot);

            var state = animator.GetCurrentAnimatorStateInfo(0);
            Assert.True(state.IsName("Walk"));
            // Normalized time is 0.25 from Play plus the 0.1 update, giving 0.35.
            Assert.Equal(0.35f, state.normalizedTime, 3);
            Assert.True(animator.IsInTransition(0));
            Assert.True(animator.GetNextAnimatorStateInfo(0).IsName("Attack"));
            Assert.Equal(2f, animator.GetFloat("VelocityForward"));
            // A trigger that is set reads as true through GetBool.
            Assert.True(animator.GetBool("Hit"));
            Assert.Equal(new Vector3(0f, 0f, 1f), animator.transform.localPosition);
        }

        [Fact]
        public void ActionDataSnapshotsCopyAndRestoreOnlyTheirOwnType()
        {
            var move = new MovementBattleActionData { Corners = new[] { Vector3.one }, CurrentCornerIndex = 1, TotalFrames = 9 };
            var copy = (MovementBattleActionData)move.GetSnapshot();
            // Changing the original's array after GetSnapshot leaves the copy untouched, so the
            // corners were copied.
            move.Corners[0] = Vector3.zero;
            Assert.Equal((Vector3.one, 1, 9), (copy.Corners[0], copy.CurrentCornerIndex, copy.TotalFrames));
            move.RestoreSnapshot(copy);
            Assert.Equal(Vector3.one, move.Corners[0]);
            // Restoring copies the values into a new array rather than sharing the snapshot's.
            Assert.NotSame(copy.Corners, move.Corners);

            var attack = new AttackBattleActionData { CurrentFrame = 3, TransitionFrames = 2, Finished = true };
            var stugger = new StuggerActionData { KnockbackDistance = 2f, CurrentFrame = 4 };
            var wait = new WaitBattleActionData { WaitFrames = 5 };
            // Each data is restored from the wrong type, so none of the fields should change.
            attack.RestoreSnapshot(stugger);
            stugger.RestoreSnapshot(wait);
            wait.RestoreSnapshot(attack);
            Assert.Equal((3, 4, 5), (attack.CurrentFrame, stugger.CurrentFrame, wait.WaitFrames));
            Assert.Equal((3, 2, true), (((AttackBattleActionData)attack.GetSnapshot()).CurrentFrame,
                ((AttackBattleActionData)attack.GetSnapshot()).TransitionFrames, attack.GetSnapshot().Finished));
            Assert.Equal(2f, ((StuggerActionData)stugger.GetSnapshot()).KnockbackDistance);
            Assert.Equal(5, ((WaitBattleActionData)wait.GetSnapshot()).WaitFrames);
        }

        [Fact]
        public void PreviewSnapshotsForgetAFighterThatNoLongerHasAnAction()
        {
            World.Reset();
            var fighter = World.Spawn("Dummy", Vector3.zero).GetComponent<EntityProperties>();
            var id = fighter.GetEntityId();
            var fighters = new Dictionary<EntityId, EntityProperties> { [id] = fighter };
            var results = new Dictionary<EntityId, BattleActionDecisionResult> { [id] = new AsIsBattleActionDeciderResult() };
            var datas = new Dictionary<EntityId, BattleActionData> { [id] = new WaitBattleActionData() };
            var snapshots = new SnapshotUtilityNonStatic();
            // The first call records the fighter with its action; the second, after results and
            // datas are emptied, must replace that record rather than keep it.
            snapshots.GetSnapshots(fighters, results, datas);
            results.Clear();
            datas.Clear();

            snapshots.GetSnapshots(fighters, results, datas);
            snapshots.RestoreFromSnapshots(fighters, results, datas);
            // Restoring must not bring back the action the fighter had at the first call.
            Assert.Empty(results);
            Assert.Empty(datas);
        }

        [Fact]
        public void BeatNodeEqualityAndEnumValues()
        {
            var a = new BeatNode { sampleIndex = 10, type = BeatType.Hold, laneIndex = 2 };
            var b = new BeatNode { sampleIndex = 10, type = BeatType.Hold, laneIndex = 2 };
            // Nodes with equal sample index, type and lane are equal and hash the same; a
            // different type makes them unequal.
            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a.Equals(new BeatNode { sampleIndex = 10, type = BeatType.Tap, laneIndex = 2 }));
            // GetValues lists Tap before Hold.
            Assert.Equal(new[] { BeatType.Tap, BeatType.Hold }, EnumUtil.GetValues<BeatType>().ToArray());
        }
    }
}
