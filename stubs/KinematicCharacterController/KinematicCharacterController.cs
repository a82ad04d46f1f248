// Stand-in for the Kinematic Character Controller asset: motors hold a pose moved by their controller's velocity each simulation step.
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController
{
    public interface ICharacterController
    {
        void UpdateRotation(ref Quaternion currentRotation, float deltaTime);
        void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime);
    }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public ICharacterController CharacterController { get; set; }
        public Vector3 TransientPosition { get; private set; }
        public Quaternion TransientRotation { get; private set; } = Quaternion.identity;
        public Vector3 BaseVelocity { get; set; }

        private void Awake()
        {
            TransientPosition = transform.position;
            TransientRotation = transform.rotation;
        }

        private void OnEnable()
        {
            if (!KinematicCharacterSystem.CharacterMotors.Contains(this)) KinematicCharacterSystem.CharacterMotors.Add(this);
        }

        private void OnDisable() => KinematicCharacterSystem.CharacterMotors.Remove(this);

        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            // bypassInterpolation is ignored because this stub has no interpolation.
            TransientPosition = position;
            transform.position = position;
        }

        public void SetRotation(Quaternion rotation, bool bypassInterpolation = true)
        {
            TransientRotation = rotation;
            transform.rotation = rotation;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            SetPosition(position, bypassInterpolation);
            SetRotation(rotation, bypassInterpolation);
        }
    }

    public class PhysicsMover : MonoBehaviour
    {
    }

    public class KCCSettings
    {
        public bool AutoSimulation = true;
        public bool Interpolate = true;
    }

    public class KinematicCharacterSystem : MonoBehaviour
    {
        private static KCCSettings _settings = new();
        private static KinematicCharacterSystem _instance;

        public static KCCSettings Settings
        {
            get => _settings;
            set => _settings = value ?? new KCCSettings();
        }

        public static List<KinematicCharacterMotor> CharacterMotors { get; } = new();
        public static List<PhysicsMover> PhysicsMovers { get; } = new();

        public static void EnsureCreation()
        {
            if (_instance) return;
            var go = new GameObject("KinematicCharacterSystem");
            _instance = go.AddComponent<KinematicCharacterSystem>();
            DontDestroyOnLoad(go);
        }

        public static void Simulate(float deltaTime, List<KinematicCharacterMotor> motors, List<PhysicsMover> movers)
        {
            for (int i = 0; i < motors.Count; i++)
            {
                KinematicCharacterMotor motor = motors[i];
                if (!motor || motor.CharacterController == null) continue;
                Quaternion rotation = motor.TransientRotation;
                motor.CharacterController.UpdateRotation(ref rotation, deltaTime);
                Vector3 velocity = motor.BaseVelocity;
                motor.CharacterController.UpdateVelocity(ref velocity, deltaTime);
                motor.BaseVelocity = velocity;
                // Position just adds velocity × deltaTime, with no collision solving or grounding,
                // and movers is ignored; the real system sweeps each capsule and also steps
                // physics movers.
                motor.SetPositionAndRotation(motor.TransientPosition + velocity * deltaTime, rotation);
            }
        }

        private void Update()
        {
            // Runs in Update with frame time, while the real system simulates in FixedUpdate.
            if (Settings.AutoSimulation) Simulate(Time.deltaTime, CharacterMotors, PhysicsMovers);
        }
    }
}
