/*
 * Plays whole battles through World.Run commands and checks what happens to the fighters: planned
 * moves and facings, the preview and its cancel, damage, staggering, death and the health bar.
 * Some tests call battle parts directly instead, such as the enemy decider, the stagger action and
 * the holo copy, stepping Engine frames by hand so that async work can finish. EnterBattle starts
 * the world and presses Debug/Idle, after which the battle container and the fighters named Player
 * and Frank can be looked up. Other tests use World.Reset and spawn their own objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Code.Infrastructure.Camera;
using Code.Infrastructure.SceneLoader;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.AI;
using Code.OfficeGame.BattleMode.Actions.AI.EnemyDeciders;
using Code.OfficeGame.BattleMode.Actions.Attacks;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Actions.HoloCopy;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Health;
using Code.OfficeGame.BattleMode.Health.UI;
using Code.OfficeGame.BattleMode.HitBoxes;
using Code.OfficeGame.BattleMode.Timeline;
using Cysharp.Threading.Tasks;
using Example;
using Reflex.Core;
using UnityEngine;
using Xunit;

namespace BattleMode.Tests
{
    public class FightTests
    {
        /// <summary>
        /// Container of the loaded battle scene; only meaningful after EnterBattle.
        /// </summary>
        private static Container Battle => Container.RootContainer.Resolve<SceneContainerManager>().ScenesContainers[SceneId.Battle];
        /// <summary>
        /// Single throws unless exactly one fighter has the given name.
        /// </summary>
        private static EntityProperties Fighter(string name) => Object.FindObjectsByType<EntityProperties>().Single(f => f.name == name);
        /// <summary>
        /// Positions of the decision markers still in the world; an empty result means every marker
        /// has been cleared.
        /// </summary>
        private static Vector3[] Markers => Object.FindObjectsByType<PlayerDecisionMarker>().Select(m => m.transform.position).ToArray();

        private static void EnterBattle()
        {
            World.Start();
            World.Run("press Debug/Idle", "frames 3");
        }

        [Fact]
        public void DecidedPlayerMoveWalksToTheMarkedTargetAndTurnsToThePlannedFacing()
        {
            EnterBattle();
            // The first Mark sets the target. Holding ChangeRotation while marking a second point
            // sets the planned facing, and releasing it before Select fixes that facing on the
            // marker.
            World.Run("click Move", "press BattleMode/Mark 20 -10", "press BattleMode/ChangeRotation",
                "press BattleMode/Mark -30 0", "release BattleMode/ChangeRotation", "press BattleMode/Select", "frames 5");
            var target = Markers[0];
            var facing = Object.FindObjectsByType<PlayerDecisionMarker>()[0].transform.rotation;
            // Proves the marker left the player's start point, so reaching it means the player
            // really walked.
            Assert.NotEqual(new Vector3(0f, 0f, -2f), target);

            // Confirm runs the plan; 200 frames give the walk time to finish.
            World.Run("press BattleMode/Confirm", "frames 200");
            var player = Fighter("Player");
            // Arrival is accepted within 1 cm and the facing within 1 degree, which leaves room
            // for float error in the motor.
            Assert.True(Vector3.Distance(target, player.transform.position) < 0.01f);
            Assert.True(Quaternion.Angle(facing, player.transform.rotation) < 1f);
            Assert.Empty(Markers);
            Assert.Contains("Previous: Move", World.Run("screen"));
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("WalkBlend"));
        }

        [Fact]
        public void PreviewReplaysThePlanAndCancelPutsFightersBackAndReturnsToThePanel()
        {
            EnterBattle();
            // Three waits of 45 frames each let the timeline run on, so Frank's position is read
            // only after he may already have moved.
            World.Run("click Wait", "frames 45", "click Wait", "frames 45", "click Wait", "frames 45");
            var frank = Fighter("Frank");
            var frankAt = frank.transform.position;
            // Select without Confirm only previews the plan, yet the preview moves the real player
            // object.
            World.Run("click Move", "press BattleMode/Mark 0 -10", "press BattleMode/Select", "frames 10");
            var player = Fighter("Player");
            Assert.NotEqual(new Vector3(0f, 0f, -2f), player.transform.position);

            // Cancel has to undo the preview for both fighters and reopen the action panel with no
            // markers left.
            World.Run("press BattleMode/Cancel", "frames 2");
            Assert.Equal((new Vector3(0f, 0f, -2f), frankAt), (player.transform.position, frank.transform.position));
            Assert.Contains("button Move", World.Run("screen"));
            Assert.Empty(Markers);

            // A previewed attack really lowers Frank's health, and Cancel must restore it to the
            // full 60.
            World.Run("click PlayerAttackMMA", "press BattleMode/Mark 0 10", "press BattleMode/Select", "frames 20");
            Assert.True(frank.EntityHealth.HealthData.CurrentValue.CurrentHealth < 60);
            World.Run("press BattleMode/Cancel", "frames 2");
            Assert.Equal(60, frank.EntityHealth.HealthData.CurrentValue.CurrentHealth);
            Assert.Contains("button PlayerAttackMMA", World.Run("screen"));
        }

        [Fact]
        public void AttackHurtsStaggersAndKnocksBackFrankUntilHeIsDeadAndNeverAskedAgain()
        {
            EnterBattle();
            World.Run("click Wait", "frames 45", "click Wait", "frames 45", "click Wait", "frames 45");
            var frank = Fighter("Frank");
            var camera = Container.RootContainer.Resolve<CameraStateMachine>().Camera;
            // Three waits bring the timeline counter to frame 90.
            Assert.Contains("FrameText: Frame 90", World.Run("screen"));
            // A health panel sits at the screen point of Frank's HealthBarTarget, as projected by
            // the camera from the camera state machine.
            Assert.Contains(Object.FindObjectsByType<EntityHealthPanel>(),
                panel => panel.transform.position == camera.WorldToScreenPoint(frank.GetComponentInChildren<HealthBarTarget>().transform.position));
            World.Run("click PlayerAttackMMA", "press BattleMode/Mark 0 0", "press BattleMode/Select",
                "press BattleMode/Confirm", "frames 15");
            float before = frank.transform.position.z;
            int health = frank.EntityHealth.HealthData.CurrentValue.CurrentHealth;
            // The single hit takes Frank from 60 to 50.
            Assert.Equal(50, health);
            Assert.Contains("HealthText: 50/60", World.Run("screen"));
            Assert.True(Object.FindObjectsByType<ParticleSystem>().Single().EmittedCount > 0);

            // The bar fill is health over max: 19/60 ≈ 0.317 shows as 0.32 and is still green,
            // while 18/60 = 0.30 turns red, so the colour switches between those two values.
            frank.EntityHealth.SetHealthData(new HealthData { MaxHealth = 60, CurrentHealth = 19 });
            Assert.Contains("HealthBar: 0.32 RGBA(0.000, 1.000, 0.000, 1.000)", World.Run("screen"));
            frank.EntityHealth.SetHealthData(new HealthData { MaxHealth = 60, CurrentHealth = 18 });
            Assert.Contains("HealthBar: 0.30 RGBA(1.000, 0.000, 0.000, 1.000)", World.Run("screen"));
            // With Frank left on 1 health, the next 40 frames end with him dead.
            frank.EntityHealth.SetHealthData(new HealthData { MaxHealth = 60, CurrentHealth = 1 });
            World.Run("frames 40");
            Assert.True(frank.EntityHealth.IsDead);
            Assert.Contains("HealthText: Dead", World.Run("screen"));
            // Frank's z is larger than before the hit, so he was pushed along +z.
            Assert.True(frank.transform.position.z > before);
            var deadAt = frank.transform.position;
            // Two long waits leave a dead Frank exactly where he fell, because he is never given
            // another action.
            World.Run("click Wait", "frames 100", "click Wait", "frames 100");
            Assert.Equal(deadAt, frank.transform.position);

            // Mark without Select: the marker's rotation is read while aiming, and after Confirm
            // the player has to face that way.
            World.Run("click PlayerAttackMMA", "press BattleMode/Mark 40 0");
            var marked = Object.FindObjectsByType<PlayerDecisionMarker>().Single().transform.rotation;
            World.Run("press BattleMode/Confirm", "frames 45");
            Assert.True(Quaternion.Angle(marked, Fighter("Player").transform.rotation) < 1f);
        }

        [Fact]
        public void FrankWalksUpToHalfAMetreThenAttacks()
        {
            EnterBattle();
            // ToDictionary throws if two registered actions share an ActionType.
            var actions = Battle.Resolve<IEnumerable<BattleAction>>().ToDictionary(a => a.ActionType);
            var frank = Fighter("Frank");
            var decider = (FrankAttackDecider)Battle.Resolve<EnemyDecider>();

            // DecideEnemy returns a task; one Engine.Frame lets it finish, so Result does not
            // block.
            var far = decider.DecideEnemy(CancellationToken.None, frank, actions).AsTask();
            Engine.Frame();
            var move = (PositionBattleActionDeciderResult)far.Result.Item1;
            Assert.Equal(BattleActionType.Move, move.ActionType);
            // From Frank's start the move target is (0, 0, -1.5), which is half a metre short of
            // the player's start at (0, 0, -2).
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -1.5f), move.Position) < 0.001f);

            // At z = -1.2, 0.8 m from the player's start, Frank attacks instead of moving.
            frank.KinematicCharacterMotor.SetPosition(new Vector3(0f, 0f, -1.2f));
            var near = decider.DecideEnemy(CancellationToken.None, frank, actions).AsTask();
            Engine.Frame();
            Assert.Equal(BattleActionType.PlayerAttackMMA, near.Result.Item1.ActionType);
            // An attack decision also comes with AttackBattleActionData.
            Assert.IsType<AttackBattleActionData>(near.Result.Item2);
        }

        [Fact]
        public void DamageUsesPartModifiersAndNegativeDamageHeals()
        {
            World.Reset();
            var health = World.Spawn("Dummy", Vector3.zero).GetComponent<EntityHealth>();
            health.GetDamage(10, HitBoxPartType.Head);
            // A head hit of 10 leaves the Dummy on 30; the result depends on its starting health
            // and the head modifier.
            Assert.Equal(30, health.HealthData.CurrentValue.CurrentHealth);
            health.GetDamage(-5, HitBoxPartType.Body);
            // Damage of -5 to the body raises health by exactly 5.
            Assert.Equal(35, health.HealthData.CurrentValue.CurrentHealth);
        }

        [Fact]
        public void StaggerKnocksBackNoFurtherThanItsDistanceAndReturnsToTheEntryState()
        {
            EnterBattle();
            var stugger = Battle.Resolve<IEnumerable<BattleAction>>().Single(a => a.ActionType == BattleActionType.Stugger);
            var attack = (AttackActionConfig)Battle.Resolve<MultipleConfig<BattleActionParameters>>().Configs
                .Single(c => c.ActionType == BattleActionType.PlayerAttackMMA);
            var player = Fighter("Player");
            // Mounting Stugger with an as-is decision gives its data, which is then given a -z
            // knockback at twice the attack's speed but the attack's distance.
            var data = (StuggerActionData)stugger.MountAndGetFrames(player, new AsIsBattleActionDeciderResult());
            data.KnockbackDirection = new Vector3(0f, 0f, -1f);
            data.KnockbackSpeed = attack.KnockbackSpeed * 2f;
            data.KnockbackDistance = attack.KnockbackDistance;
            // Ticks the action once per planned frame and moves the animator on by the same tick,
            // as the timeline would.
            for (int frame = 0; frame < data.TotalFrames; frame++)
            {
                stugger.Tick(BattleTimeline.TickDelta, player, null, data);
                player.animator.Update(BattleTimeline.TickDelta);
            }

            Assert.True(data.Finished);
            // Despite the doubled speed, the player ends exactly KnockbackDistance behind (0, 0,
            // -2), so the knockback stops at its distance.
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -2f - attack.KnockbackDistance), player.KinematicCharacterMotor.TransientPosition) < 0.001f);
            // Once the stagger is over, the animator is back in WalkBlend.
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("WalkBlend"));
        }

        [Fact]
        public void HoloCopRunsItsActionEachStepAndReturnsToItsSnapshot()
        {
            World.Reset();
            var origin = World.Spawn("Origin", new Vector3(1f, 0f, 1f)).GetComponent<EntityProperties>();
            var copy = World.Spawn("Copy", Vector3.zero).GetComponent<EntityProperties>();
            var holoCop = copy.gameObject.AddComponent<HoloCop>();
            // Sets HoloCop's serialized private fields by name, linking the copy's parts and the
            // origin's motor and animator.
            GameWorld.Serialize(holoCop, "movementController", copy.MovementController);
            GameWorld.Serialize(holoCop, "motor", copy.KinematicCharacterMotor);
            GameWorld.Serialize(holoCop, "originMotor", origin.KinematicCharacterMotor);
            GameWorld.Serialize(holoCop, "animator", copy.animator);
            GameWorld.Serialize(holoCop, "originAnimator", origin.animator);
            var steps = 0;
            var startedAt = Vector3.zero;
            var cancel = new CancellationTokenSource();

            // Each step records where the copy started and then moves it to z = 1 + step; the step
            // returns true on every third call.
            holoCop.Simulate((cop, step) =>
            {
                if (++steps == 1) startedAt = copy.transform.position;
                copy.KinematicCharacterMotor.SetPosition(new Vector3(1f, 0f, 1f + steps));
                return steps % 3 == 0;
            }, cancel.Token).Forget();
            Engine.Frames(2);
            // After two frames two steps have run. The copy started at the origin's position (1,
            // 0, 1) and now stands at z = 1 + 2 = 3.
            Assert.Equal((2, new Vector3(1f, 0f, 1f), new Vector3(1f, 0f, 3f)), (steps, startedAt, copy.transform.position));
            Engine.Frame();
            // Step 3 returned true, and the copy is back at the origin's snapshot position.
            Assert.Equal(new Vector3(1f, 0f, 1f), copy.transform.position);
            Engine.Frame();
            cancel.Cancel();
            Engine.Frame();
            // After cancelling, the copy is again at the origin, the origin itself has not moved,
            // and HoloCop's object is switched off.
            Assert.Equal((new Vector3(1f, 0f, 1f), new Vector3(1f, 0f, 1f)), (copy.transform.position, origin.transform.position));
            Assert.False(holoCop.gameObject.activeSelf);
        }
    }
}
