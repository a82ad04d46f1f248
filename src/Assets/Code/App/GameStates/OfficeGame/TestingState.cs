/*
 * On entry, loads the Testing scene additively unless its container already exists, and registers
 * the player's components in that scene's container. It then enables the Debug map and binds its
 * Idle action to a switch to BattleState. Exit removes that binding.
 */
using Code.Game.Cleaning.Player;
using Code.Game.Gameplay.Player;
using Code.Infrastructure.App;
using Code.Infrastructure.Input;
using Code.Infrastructure.SceneLoader;
using Code.Infrastructure.StateMachine;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.Player;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Code.Game.OfficeGame.GameStates
{
    [State(typeof(AppStates), typeof(AppStateMachineContext))]
    public class TestingState : BaseState<AppStates, AppStateMachineContext>
    {
        public TestingState(AppStateMachineContext context) : base(context)
        {
        }

        public override AppStates MyState => AppStates.Testing;

        public override async UniTask EnterState()
        {
            // A container is stored only once a load completes, so re-entering Testing skips
            // reloading the scene.
            if (!Context.SceneContainerManager.ScenesContainers.ContainsKey(SceneId.Testing))
            {
                await Context.SceneLoader.LoadSceneAsync(SceneId.Testing, LoadSceneMode.Additive, true,
                    (scene, builder) =>
                    {
                        // Takes the first PlayerControlsProvider across all loaded scenes; if
                        // there is none, indexing [0] throws.
                        var player = Object.FindObjectsByType<PlayerControlsProvider>()[0];
                        builder.RegisterValue(player.GetComponent<EntityProperties>());
                        builder.RegisterValue(player.GetComponent<EntityAnimator>());
                        builder.RegisterValue(player);
                        builder.RegisterValue(player.GetComponent<MovementController>());
                    });
            }

            Context.InputService.EnableMap(ActionMappings.Debug);
            Context.InputService.BindActionPerformed(ActionMappings.Debug, DebugKeys.Idle, EnterBattle);
        }

        /// <summary>
        /// Input callbacks are synchronous, so the switch runs fire-and-forget; it runs ExitState,
        /// which unbinds this handler, before BattleState is entered.
        /// </summary>
        private void EnterBattle(InputAction.CallbackContext obj) =>
            Context.StateMachine.SwitchState(AppStates.BattleState).Forget();

        public override UniTask ExitState()
        {
            // Passing the method group again removes the binding, because delegates with the same
            // target and method compare equal.
            Context.InputService.UnbindActionPerformed(ActionMappings.Debug, DebugKeys.Idle, EnterBattle);
            return UniTask.CompletedTask;
        }
    }
}
