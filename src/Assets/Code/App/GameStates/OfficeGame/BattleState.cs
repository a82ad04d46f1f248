/*
 * Runs the battle mode of the office game as a state of the app state machine. Entering from
 * Testing loads configs, hit particles, UI panels and health bars, then loads the Battle scene
 * additively with a child DI container. It injects that container into the bars and the scene's
 * entities, moves physics and character simulation to manual stepping, and freezes every entity
 * before starting the timeline loop. Leaving for Testing undoes these steps in reverse and unloads
 * the scene. The token source is shared between the two: EnterState creates it and ExitState
 * cancels it to stop the loop.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Code.Game.Cleaning.Player;
using Code.Game.Gameplay.Player;
using Code.Infrastructure.App;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Generators;
using Code.Infrastructure.Input;
using Code.Infrastructure.Particles;
using Code.Infrastructure.SceneLoader;
using Code.Infrastructure.StateMachine;
using Code.Infrastructure.UI;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.AI;
using Code.OfficeGame.BattleMode.Actions.AI.EnemyDeciders;
using Code.OfficeGame.BattleMode.Actions.Attacks;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Health;
using Code.OfficeGame.BattleMode.Health.UI;
using Code.OfficeGame.BattleMode.Marker;
using Code.OfficeGame.BattleMode.Timeline;
using Code.OfficeGame.BattleMode.UI;
using Code.OfficeGame.Player;
using Cysharp.Threading.Tasks;
using KinematicCharacterController;
using ObservableCollections;
using R3;
using Reflex.Core;
using Reflex.Enums;
using Reflex.Injectors;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Code.Game.OfficeGame.GameStates
{
    [State(typeof(AppStates), typeof(AppStateMachineContext))]
    public class BattleState : BaseState<AppStates, AppStateMachineContext>
    {
        /// <summary>
        /// Cancels the fire-and-forget battle loop. EnterState replaces it on each full setup and
        /// ExitState cancels and disposes it when returning to Testing.
        /// </summary>
        private CancellationTokenSource _battleTokenSource = new();
        /// <summary>
        /// Stays null until a full setup from Testing resolves it. Until then the null-conditional
        /// call at the end of EnterState starts no loop.
        /// </summary>
        private BattleTimeline _battleTimeline;

        public BattleState(AppStateMachineContext context) : base(context)
        {
        }

        public override AppStates MyState => AppStates.BattleState;

        public override async UniTask EnterState()
        {
            Context.InputService.EnableMap(ActionMappings.Debug);
            // The Debug Idle key calls ToggleBattleMode, which switches back to Testing. ExitState
            // removes this binding in every case.
            Context.InputService.BindActionPerformed(ActionMappings.Debug, DebugKeys.Idle, ToggleBattleMode);
            Context.InputService.EnableMap(ActionMappings.BattleMode);

            // Collects every EntityProperties in the loaded scenes. The list is injected and
            // frozen, then reordered so the player comes first for the timeline.
            List<EntityProperties> entities = Object.FindObjectsByType<EntityProperties>().ToList();
            Container battleContainer;

            // Full setup runs only when the machine still reports Testing as current. Any other
            // current state reuses the Battle container that already exists.
            if (Context.StateMachine.CurrentState == AppStates.Testing)
            {
                Container gameplayContainer = Context.SceneContainerManager.ScenesContainers[SceneId.Testing];
                // The subscription is made before the scene load starts so the add of the Battle
                // container is not missed. Take(1) finishes the wait on the first add with the
                // Battle key.
                UniTask battleContainerAdded = Context.SceneContainerManager.ScenesContainers
                    .ObserveDictionaryAdd()
                    .Where(x => x.Key == SceneId.Battle)
                    .Take(1)
                    .WaitAsync()
                    .AsUniTask();

                var playerDecisionMarkerConfig = new SingleConfig<PlayerDecisionMarkerConfig>();
                var attackActionsConfigs = new MultipleConfig<BattleActionParameters>();
                // Both configs and the hit particles load in parallel because none depends on the
                // others. They must be loaded before they are registered as values in the Battle
                // container.
                await UniTask.WhenAll(
                    attackActionsConfigs.LoadConfigs(),
                    playerDecisionMarkerConfig.LoadConfig(),
                    Context.ParticleLoader.LoadParticleSystems(ParticlePartition.HitParticles));
                var battleActionDecisionPanel =
                    (BattleActionDecisionPanel)await Context.UIFactory.LoadPanel(UIPanelType.BattleActionDecision);
                var battleTimelinePanel =
                    (BattleTimelinePanel)await Context.UIFactory.LoadPanel(UIPanelType.BattleTimeline);
                var healthBarHolder = new HealthPanelsHolder();
                await healthBarHolder.SpawnHealthBars(Context.UIFactory, entities);

                await UniTask.WhenAll(
                    Context.SceneLoader.LoadSceneAsync(SceneId.Battle, LoadSceneMode.Additive, true,
                        (scene, builder) =>
                        {
                            // Parenting to the Testing scene's container lets Battle services
                            // resolve dependencies that only exist in gameplay.
                            builder.SetParent(gameplayContainer);
                            builder.RegisterValue(attackActionsConfigs);
                            builder.RegisterValue(playerDecisionMarkerConfig);
                            builder.RegisterType(
                                typeof(MarkerManager), Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterValue(battleActionDecisionPanel);
                            builder.RegisterValue(battleTimelinePanel);
                            builder.RegisterValue(healthBarHolder);
                            // Each action type is registered under the shared base BattleAction,
                            // and each decider under its shared base. Consumers can then resolve
                            // all of them as one set. Eager resolution builds them while the
                            // container is built.
                            builder.RegisterType(
                                typeof(BattleActionMove), new[] { typeof(BattleAction), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(BattleActionWait), new[] { typeof(BattleAction), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(BattleActionNone), new[] { typeof(BattleAction), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(BattleActionPlayerAttackMMA), new[] { typeof(BattleAction), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(BattleActionStugger), new[] { typeof(BattleAction), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(BattleActionPositionDecider), new[] { typeof(BattleActionDecider), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(RotationBattleActionDecider), new[] { typeof(BattleActionDecider), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(AsIsBattleActionDecider), new[] { typeof(BattleActionDecider), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(FrankAttackDecider), new[] { typeof(EnemyDecider), },
                                Lifetime.Singleton, Resolution.Eager);
                            builder.RegisterType(
                                typeof(BattleTimeline),
                                Lifetime.Singleton, Resolution.Eager);
                        }),
                    battleContainerAdded);

                battleContainer = Context.SceneContainerManager.ScenesContainers[SceneId.Battle];
                // Health bars and entities were created outside the Battle scene. They get their
                // Battle dependencies only through this recursive injection.
                GameObjectInjector.InjectRecursiveMany(
                    healthBarHolder.PanelList.Select(x => x.gameObject).ToList(), battleContainer);
                GameObjectInjector.InjectRecursiveMany(
                    entities.Select(x => x.gameObject).ToList(), battleContainer);

                _battleTokenSource = new CancellationTokenSource();
                _battleTimeline = battleContainer.Resolve<BattleTimeline>();

                // Physics and the kinematic character system stop advancing on their own. From
                // here on, stepping is left to code that runs the battle. ExitState restores
                // FixedUpdate, auto simulation and interpolation.
                Physics.simulationMode = SimulationMode.Script;
                KinematicCharacterSystem.EnsureCreation();
                KinematicCharacterSystem.Settings.AutoSimulation = false;
                KinematicCharacterSystem.Settings.Interpolate = false;
                
                // Passing false switches the player's animator off, disables its controls and
                // freezes its movement, so input cannot move it during battle.
                TogglePlayerBattleMode(battleContainer, false);

                await Context.Camera.SwitchState(CameraMode.BattleMode);

                // Freezes every found entity, the player included, by stopping its animator and
                // movement.
                foreach (EntityProperties entity in entities)
                {
                    entity.animator.enabled = false;
                    entity.MovementController.Freeze = true;
                }
            }
            else
            {
                battleContainer = Context.SceneContainerManager.ScenesContainers[SceneId.Battle];
            }

            var player = battleContainer.Resolve<EntityProperties>();
            // Moves the player to index 0. If the player was not in the list, Remove returns false
            // and Insert still adds it at the front.
            entities.Remove(player);
            entities.Insert(0, player);
            // Starts the loop without awaiting it, so EnterState can go on to open the timeline
            // panel. The loop stops when the token is cancelled.
            _battleTimeline?.RunBattleLoopAsync(entities, _battleTokenSource.Token).Forget();
            await battleContainer.Resolve<BattleTimelinePanel>().Open();
        }

        /// <summary>
        /// The enabled flag drives all three parts together: true restores animation, controls and
        /// movement, false turns them off and sets Freeze.
        /// </summary>
        private void TogglePlayerBattleMode(Container container, bool enabled)
        {
            container.Resolve<EntityAnimator>().Animator.enabled = enabled;
            container.Resolve<PlayerControlsProvider>().enabled = enabled;
            container.Resolve<MovementController>().Freeze = !enabled;
        }

        private void ToggleBattleMode(InputAction.CallbackContext obj) =>
            Context.StateMachine.SwitchState(AppStates.Testing).Forget();

        /// <summary>
        /// Teardown runs only when the next state is Testing. Any other next state leaves the
        /// scene, physics mode and frozen entities as they are, and only the input is unhooked.
        /// </summary>
        public override async UniTask ExitState()
        {
            if (Context.StateMachine.NextState == AppStates.Testing)
            {
                // Cancelling first stops the battle loop before the physics and entities it uses
                // are handed back to normal play.
                _battleTokenSource.Cancel();
                _battleTokenSource.Dispose();

                Physics.simulationMode = SimulationMode.FixedUpdate;
                KinematicCharacterSystem.Settings.AutoSimulation = true;
                KinematicCharacterSystem.Settings.Interpolate = true;

                Container battleContainer = Context.SceneContainerManager.ScenesContainers[SceneId.Battle];
                TogglePlayerBattleMode(battleContainer, true);

                await battleContainer.Resolve<BattleTimelinePanel>().Close();
                // A fresh search unfreezes every entity present now, not the list captured on
                // entry.
                var entities = Object.FindObjectsByType<EntityProperties>().ToList();
                foreach (EntityProperties entity in entities)
                {
                    entity.animator.enabled = true;
                    entity.MovementController.Freeze = false;
                }

                // Particles are released and the scene is unloaded last, after the loop is
                // cancelled and the panel is closed.
                Context.ParticleLoader.ReleaseParticles(ParticlePartition.HitParticles);
                await Context.SceneLoader.UnloadSceneAsync(SceneId.Battle);
            }

            // Runs for every next state, so the Debug and BattleMode maps and the toggle binding
            // never outlive this state.
            Context.InputService.DisableMap(ActionMappings.Debug);
            Context.InputService.UnbindActionPerformed(ActionMappings.Debug, DebugKeys.Idle, ToggleBattleMode);
            Context.InputService.DisableMap(ActionMappings.BattleMode);
        }
    }
}
