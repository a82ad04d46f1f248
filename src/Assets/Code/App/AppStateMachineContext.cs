/*
 * Bundles the services that app states share. GameBootstrapper fills every field from the root
 * container except StateMachine, which it stores here after building the machine on this context,
 * so states can switch states.
 */
using Code.Infrastructure.Camera;
using Code.Infrastructure.Input;
using Code.Infrastructure.Particles;
using Code.Infrastructure.SceneLoader;
using Code.Infrastructure.StateMachine;
using Code.Infrastructure.UI;

namespace Code.Infrastructure.App
{
    public class AppStateMachineContext
    {
        public IInputService InputService;
        public StateMachine<AppStates, AppStateMachineContext> StateMachine;
        public SceneContainerManager SceneContainerManager;
        public IParticleService ParticleLoader;
        public IUIFactory UIFactory;
        public SceneLoader.SceneLoader SceneLoader;
        public CameraStateMachine Camera;
    }
}
