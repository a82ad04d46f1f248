/*
 * Wraps a state machine whose context is this object, so camera states reach the main camera and
 * the input service through it. Camera.main is read once, in the constructor.
 */
using Code.Infrastructure.Input;
using Code.Infrastructure.StateMachine;
using Cysharp.Threading.Tasks;

namespace Code.Infrastructure.Camera
{
    public class CameraStateMachine
    {
        private readonly StateMachine<CameraMode, CameraStateMachine> _stateMachine;

        public CameraStateMachine(IInputService inputService)
        {
            InputService = inputService;
            Camera = UnityEngine.Camera.main;
            // Created last, so Camera and InputService are already set when states are built with
            // this object as their context.
            _stateMachine = new StateMachine<CameraMode, CameraStateMachine>(this);
        }

        public UnityEngine.Camera Camera { get; }
        public IInputService InputService { get; }
        public BaseState<CameraMode, CameraStateMachine> CurrentBaseState => _stateMachine.CurrentBaseState;

        public UniTask SwitchState(CameraMode cameraMode) => _stateMachine.SwitchState(cameraMode);
    }
}
