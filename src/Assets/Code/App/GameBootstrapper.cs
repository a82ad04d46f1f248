/*
 * Keeps its object across scene loads and, on Awake, starts an async boot without awaiting it.
 * Boot builds the root Reflex container with lazily created singletons and awaits the volume
 * configs. It then resolves the services into an AppStateMachineContext, builds the app state
 * machine on that context and enters Testing.
 */
using Code.Infrastructure.Camera;
using Code.Infrastructure.Configs;
using Code.Infrastructure.Input;
using Code.Infrastructure.Particles;
using Code.Infrastructure.SceneLoader;
using Code.Infrastructure.StateMachine;
using Code.Infrastructure.UI;
using Code.Infrastructure.Volume;
using Cysharp.Threading.Tasks;
using Reflex.Core;
using Reflex.Enums;
using UnityEngine;

namespace Code.Infrastructure.App
{
    public class GameBootstrapper : MonoBehaviour
    {
        private StateMachine<AppStates, AppStateMachineContext> _stateMachine;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // Awake cannot await, so Forget starts Boot and leaves its completion unobserved here.
            Boot().Forget();
        }

        private async UniTask Boot()
        {
            // Kept in the static RootContainer because SceneLoader makes every scene container a
            // child of it. With Resolution.Lazy, each singleton is built on its first Resolve.
            Container.RootContainer = new ContainerBuilder()
                .RegisterType(typeof(ConfigLocator), new[] { typeof(IConfigLocator) }, Lifetime.Singleton, Resolution.Lazy)
                .RegisterType(typeof(InputService), new[] { typeof(IInputService) }, Lifetime.Singleton, Resolution.Lazy)
                .RegisterType(typeof(CameraStateMachine), Lifetime.Singleton, Resolution.Lazy)
                .RegisterType(typeof(ParticleService), new[] { typeof(IParticleService) }, Lifetime.Singleton, Resolution.Lazy)
                .RegisterType(typeof(UIFactory), new[] { typeof(IUIFactory) }, Lifetime.Singleton, Resolution.Lazy)
                .RegisterType(typeof(SceneContainerManager), Lifetime.Singleton, Resolution.Lazy)
                .RegisterType(typeof(SceneLoader.SceneLoader), Lifetime.Singleton, Resolution.Lazy)
                .RegisterType(typeof(VolumeFactory), new[] { typeof(IVolumeFactory), typeof(IVolumeFactoryInitializer) },
                    Lifetime.Singleton, Resolution.Lazy)
                .RegisterType(typeof(VolumeService), new[] { typeof(IVolumeService) }, Lifetime.Singleton, Resolution.Lazy)
                .Build();

            var container = Container.RootContainer;
            // The volume configs finish loading before any state is entered.
            await container.Resolve<IVolumeFactoryInitializer>().LoadConfigs();

            // Resolving here constructs these singletons; CameraStateMachine reads Camera.main at
            // this moment.
            var context = new AppStateMachineContext
            {
                InputService = container.Resolve<IInputService>(),
                SceneContainerManager = container.Resolve<SceneContainerManager>(),
                ParticleLoader = container.Resolve<IParticleService>(),
                UIFactory = container.Resolve<IUIFactory>(),
                SceneLoader = container.Resolve<SceneLoader.SceneLoader>(),
                Camera = container.Resolve<CameraStateMachine>()
            };
            // The context must exist before the machine, because the machine builds its states
            // with it; the machine is then stored back into the context so states can switch.
            _stateMachine = context.StateMachine = new StateMachine<AppStates, AppStateMachineContext>(context);
            await _stateMachine.SwitchState(AppStates.Testing);
        }
    }
}
