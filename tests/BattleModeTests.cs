/*
 * Drives the game through World.Run command strings (pressing input actions, clicking buttons by
 * name, stepping frames, reading the screen text) and checks the outcome through the scene
 * containers and the objects found in the world. Pressing Debug/Idle once should open the battle
 * scene with its timeline and decision panels and freeze every fighter. Pressing it again should
 * remove the battle scene and give back movement, animation, player controls and automatic
 * physics. Both tests start with World.Start before issuing any commands.
 */
using System.Linq;
using Code.Game.Cleaning.Player;
using Code.Infrastructure.SceneLoader;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Health.UI;
using Code.OfficeGame.BattleMode.UI;
using KinematicCharacterController;
using Reflex.Core;
using UnityEngine;
using Xunit;

namespace BattleMode.Tests
{
    public class BattleModeTests
    {
        /// <summary>
        /// Scene containers keyed by SceneId; the Battle key exists only while the battle scene is
        /// loaded, which the leave test checks with ContainsKey.
        /// </summary>
        private static ObservableCollections.ObservableDictionary<SceneId, Container> Scenes =>
            Container.RootContainer.Resolve<SceneContainerManager>().ScenesContainers;

        /// <summary>
        /// Every EntityProperties in the world, so the All checks cover each fighter and not only
        /// the player.
        /// </summary>
        private static EntityProperties[] Fighters => Object.FindObjectsByType<EntityProperties>();

        [Fact]
        public void DebugIdleEntersBattleWithTimelinePlayerAndPanels()
        {
            World.Start();
            World.Run("press Debug/Idle", "frames 3");

            var battle = Scenes[SceneId.Battle];
            Assert.Equal("Player", battle.Resolve<EntityProperties>().name);
            Assert.True(battle.Resolve<BattleTimelinePanel>().gameObject.activeInHierarchy);
            Assert.True(battle.Resolve<BattleActionDecisionPanel>().gameObject.activeInHierarchy);
            var screen = World.Run("screen");
            Assert.Contains("button PlayerAttackMMA", screen);
            Assert.Contains("FrameText: Frame 0", screen);
            Assert.Contains("HealthText: 60/60", screen);
            // During battle each fighter's movement is frozen and its animator switched off; the
            // second test checks that both are reversed.
            Assert.All(Fighters, f => Assert.True(f.MovementController.Freeze && !f.animator.enabled));
            Assert.False(Object.FindObjectsByType<PlayerControlsProvider>()[0].enabled);
        }

        [Fact]
        public void DebugIdleAgainLeavesBattleAndPutsEverythingBack()
        {
            World.Start();
            // A move is planned and previewed first, so leaving battle has to clear a live marker
            // and put back a preview that has moved the player.
            World.Run("press Debug/Idle", "frames 3", "click Move", "press BattleMode/Mark 0 -10", "press BattleMode/Select", "frames 10");
            var panel = Scenes[SceneId.Battle].Resolve<BattleTimelinePanel>();
            World.Run("press Debug/Idle", "frames 30");

            Assert.False(Scenes.ContainsKey(SceneId.Battle));
            // Leaving battle puts the player back at its start point of (0, 0, -2) even though the
            // previewed move had shifted it.
            Assert.Equal(new Vector3(0f, 0f, -2f), Fighters.Single(f => f.name == "Player").transform.position);
            Assert.Empty(Object.FindObjectsByType<PlayerDecisionMarker>());
            // The panel was resolved while in battle; comparing with == uses Unity's overloaded
            // equality, so a destroyed panel counts as null.
            Assert.True(panel == null);
            Assert.Empty(Object.FindObjectsByType<EntityHealthPanel>());
            Assert.Empty(Object.FindObjectsByType<ParticleSystem>());
            Assert.All(Fighters, f => Assert.True(!f.MovementController.Freeze && f.animator.enabled));
            Assert.True(Object.FindObjectsByType<PlayerControlsProvider>()[0].enabled);
            // Character simulation and physics stepping have to be handed back to their automatic
            // FixedUpdate modes once the battle ends.
            Assert.True(KinematicCharacterSystem.Settings.AutoSimulation);
            Assert.Equal(SimulationMode.FixedUpdate, Physics.simulationMode);

            // Entering a second time has to work after a full teardown and builds two health
            // panels again.
            World.Run("press Debug/Idle", "frames 3");
            Assert.True(Scenes[SceneId.Battle].Resolve<BattleTimelinePanel>().gameObject.activeInHierarchy);
            Assert.Equal(2, Object.FindObjectsByType<EntityHealthPanel>().Length);
            // Unknown commands come back as text in the result rather than as an exception.
            Assert.Contains("Unknown action", World.Run("press Debug/Nothing"));
            Assert.Contains("Unknown button", World.Run("click Nothing"));
        }
    }
}
