// The host's part of Unity: the scenes (Boot, Testing, Battle), the asset catalog (config assets, prefabs) and the
// shader the project asks for, set up the way the Unity editor would have serialized them.
using System.Collections.Generic;
using System.Reflection;
using Code.Game.Cleaning.Player;
using Code.Game.Gameplay.Player;
using Code.Game.OfficeGame.Entities;
using Code.Infrastructure.App;
using Code.Infrastructure.UI;
using Code.Infrastructure.Volume;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.AI;
using Code.OfficeGame.BattleMode.Actions.Attacks;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Health;
using Code.OfficeGame.BattleMode.Health.UI;
using Code.OfficeGame.BattleMode.HitBoxes;
using Code.OfficeGame.BattleMode.UI;
using Code.OfficeGame.Player;
using KinematicCharacterController;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds, in code, the scenes and addressable assets the game would otherwise load from the
    /// editor, filling private serialized fields through reflection the way saved scenes and
    /// prefabs would.
    /// </summary>
    public static class GameWorld
    {
        /// <summary>
        /// Registers the hitbox shader, the three scenes and the asset catalog; BuildBoot and
        /// BuildTesting are passed to the scene registry here, not called.
        /// </summary>
        public static void Setup()
        {
            Shader.Register("Custom/HitboxVisualizer");
            SceneManager.RegisterScene("Boot", BuildBoot);
            SceneManager.RegisterScene("Testing", BuildTesting);
            // Battle gets an empty builder, so this class adds no objects to that scene.
            SceneManager.RegisterScene("Battle", () => { });
            FillCatalog();
        }

        /// <summary>
        /// Writes a field by name, the way the editor fills a [SerializeField]. The lookup covers
        /// public and non-public instance fields of the runtime type but not private fields
        /// declared on a base class, and a name that is not found ends in a NullReferenceException.
        /// </summary>
        public static void Serialize(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!
                .SetValue(target, value);

        /// <summary>
        /// Creates an empty named child under parent; localPosition is set after parenting, so it
        /// is measured from the parent.
        /// </summary>
        private static GameObject Child(Transform parent, string name, Vector3 localPosition)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        /// <summary>
        /// Boot holds only a camera placed 2 up and 10 back from the origin, plus the
        /// GameBootstrapper object.
        /// </summary>
        private static void BuildBoot()
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 2f, -10f);
            new GameObject("Bootstrapper").AddComponent<GameBootstrapper>();
        }

        private static void BuildTesting()
        {
            // The ground is a 60 by 60 box one unit thick whose center sits at -0.5, so its top
            // face is at y = 0, the height both fighters stand at.
            var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Environment") };
            var groundBox = ground.AddComponent<BoxCollider>();
            groundBox.center = new Vector3(0f, -0.5f, 0f);
            groundBox.size = new Vector3(60f, 1f, 60f);

            // The player stands at z = -2 facing +z (yaw 0) and Frank at z = 4 turned 180 degrees,
            // so the two face each other 6 units apart; only the player gets Move and Wait, and
            // Frank has the attack alone.
            var player = Fighter("Player", new Vector3(0f, 0f, -2f), 0f, EntityTeam.Good, 100,
                BattleActionType.Move, BattleActionType.Wait, BattleActionType.PlayerAttackMMA);
            // EntityAnimator is added after Fighter returns, so the Animator it receives is the
            // Model child's, already stored in EntityProperties.animator.
            Serialize(player.AddComponent<EntityAnimator>(), "animator", player.GetComponent<EntityProperties>().animator);
            player.AddComponent<PlayerControlsProvider>();
            Fighter("Frank", new Vector3(0f, 0f, 4f), 180f, EntityTeam.ChaoticEvil, 60, BattleActionType.PlayerAttackMMA);
        }

        /// <summary>
        /// Assembles one fighter: motor and movement controller on the root, six hitbox children,
        /// health, preview ghosts, a health bar anchor, an animated Model child and
        /// EntityProperties with the allowed actions and team. The root is returned so callers can
        /// add more components.
        /// </summary>
        public static GameObject Fighter(string name, Vector3 position, float yaw, EntityTeam team, int health,
            params BattleActionType[] actions)
        {
            var root = new GameObject(name);
            root.transform.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
            root.AddComponent<KinematicCharacterMotor>();
            root.AddComponent<MovementController>();

            var parts = new List<HitBoxPartValue<BoxCollider>>();
            var modifiers = new List<HitBoxPartValue<int>>();
            var hitBoxLayer = LayerMask.NameToLayer("HitBox");
            // Each tuple is part, local center, box size and damage modifier; the head is the only
            // part with modifier 2. Parts and modifiers are appended in the same order, so index i
            // of both arrays describes the same part.
            foreach (var (part, center, size, modifier) in new[]
                     {
                         (HitBoxPartType.Body, new Vector3(0f, 1f, 0f), new Vector3(0.6f, 1f, 0.4f), 1),
                         (HitBoxPartType.Head, new Vector3(0f, 1.7f, 0f), new Vector3(0.3f, 0.3f, 0.3f), 2),
                         (HitBoxPartType.LHand, new Vector3(-0.4f, 1.2f, 0.3f), new Vector3(0.2f, 0.2f, 0.4f), 1),
                         (HitBoxPartType.RHand, new Vector3(0.4f, 1.2f, 0.3f), new Vector3(0.2f, 0.2f, 0.4f), 1),
                         (HitBoxPartType.LAnkle, new Vector3(-0.2f, 0.1f, 0f), new Vector3(0.2f, 0.2f, 0.2f), 1),
                         (HitBoxPartType.RAnkle, new Vector3(0.2f, 0.4f, 0.6f), new Vector3(0.2f, 0.2f, 0.6f), 1)
                     })
            {
                // The child is named after the part, e.g. "Head", and its collider goes on the
                // HitBox layer that was looked up once before the loop.
                var box = Child(root.transform, part.ToString(), center).AddComponent<BoxCollider>();
                box.gameObject.layer = hitBoxLayer;
                box.size = size;
                parts.Add(new HitBoxPartValue<BoxCollider> { PartType = part, Value = box });
                modifiers.Add(new HitBoxPartValue<int> { PartType = part, Value = modifier });
            }

            Serialize(root.AddComponent<EntityHitBoxes>(), "bodyParts", parts.ToArray());
            var entityHealth = root.AddComponent<EntityHealth>();
            // Health starts full: MaxHealth and CurrentHealth both take the health argument, 100
            // for the player and 60 for Frank.
            Serialize(entityHealth, "healthData", new HealthData { MaxHealth = health, CurrentHealth = health });
            entityHealth.hitBoxPartModifier = modifiers.ToArray();

            var visuals = root.AddComponent<EntityPreviewVisuals>();
            Serialize(visuals, "plannedVisual", Child(root.transform, "PlannedGhost", Vector3.zero));
            Serialize(visuals, "unplannedVisual", Child(root.transform, "UnplannedGhost", Vector3.zero));
            visuals.HidePreviewState();
            // The anchor sits at y = 2.2, above the top of the head box (1.7 + 0.3 / 2 = 1.85).
            Child(root.transform, "HealthBarTarget", new Vector3(0f, 2.2f, 0f)).AddComponent<HealthBarTarget>();

            // The Animator lives on a Model child at the root's origin; WalkBlend is the state
            // that BattleActionMove and BattleActionStugger return to with Play on layer 0 when
            // they finish.
            var animator = Child(root.transform, "Model", Vector3.zero).AddComponent<Animator>();
            animator.AddLayer("WalkBlend");
            animator.AddParameter("VelocityForward", AnimatorControllerParameterType.Float);

            var properties = root.AddComponent<EntityProperties>();
            properties.animator = animator;
            // The params array is copied into a new list, so later changes to the caller's array
            // do not reach the entity.
            properties.battleActionTypes = new List<BattleActionType>(actions);
            // Every fighter gets the FrankAttack decider type, the player included; in teamData
            // only Team differs between the two Testing fighters.
            Serialize(properties, "teamData", new TeamData { Team = team, DeciderType = EnemyDeciderTypes.FrankAttack });
            return root;
        }

        /// <summary>
        /// Names the asset after its address, then registers it under that address and any labels.
        /// It returns the same instance so callers can keep using it.
        /// </summary>
        private static T Config<T>(string address, T config, params string[] labels) where T : Object
        {
            config.name = address;
            Addressables.AddAsset(address, config, labels);
            return config;
        }

        private static void FillCatalog()
        {
            Config("Configs/UI/CanvasSettings", new CanvasSettings
            {
                RenderMode = RenderMode.ScreenSpaceOverlay, ScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize,
                ReferenceResolutionX = 1920, ReferenceResolutionY = 1080, PlaneDistance = 1f
            });
            // The marker prefab is made first so the config can hold a reference to it.
            var marker = SceneManager.CreatePrefab(() => new GameObject("DecisionMarker").AddComponent<PlayerDecisionMarker>());
            Config("Configs/PlayerDecisionMarker", new PlayerDecisionMarkerConfig { PlayerDecisionMarkerPrefab = marker });

            // The four configs under this label carry distinct ActionType values; BattleActionMove
            // and BattleActionStugger pick theirs with Single, which throws when none or two
            // match.
            const string actionsLabel = "Configs/BattleActions";
            // Move sets no TotalFrames: BattleActionMove derives its length from the path and
            // takes only TransitionFrames and StateHash from here.
            Config("Configs/BattleActions/Move", new BattleActionParameters
                { ActionType = BattleActionType.Move, TransitionFrames = 6, StateHash = Animator.StringToHash("Walk") }, actionsLabel);
            Config("Configs/BattleActions/Wait", new BattleActionParameters
                { ActionType = BattleActionType.Wait, TotalFrames = 30 }, actionsLabel);
            Config("Configs/BattleActions/Stugger", new BattleActionParameters
                { ActionType = BattleActionType.Stugger, TotalFrames = 20, TransitionFrames = 3, StateHash = Animator.StringToHash("Stagger") }, actionsLabel);
            // The hit window, frames 15 to 18, lies inside the 40 frames of the attack and belongs
            // to the right hand box.
            Config("Configs/BattleActions/AttackMMA", new AttackActionConfig
            {
                ActionType = BattleActionType.PlayerAttackMMA, TotalFrames = 40, TransitionFrames = 6,
                StateHash = Animator.StringToHash("AttackMMA"), HitboxStartFrame = 15, HitboxEndFrame = 18,
                AttackingBodyPart = HitBoxPartType.RHand, StuggerFrames = 20, Damage = 5
            }, actionsLabel);

            // The prefab is registered under Volumes/Battle, and the settings below point at it
            // through an AssetReference with that same address string, so the two strings must
            // stay identical.
            var volume = SceneManager.CreatePrefab(() => new GameObject("BattleVolume").AddComponent<UnityEngine.Rendering.Volume>());
            Addressables.AddAsset("Volumes/Battle", volume.gameObject);
            Config("Configs/PostProcessing/VolumeSetting/Battle", new VolumeSettings
                { prefab = new AssetReference("Volumes/Battle"), id = VolumeId.Battle, doNotDestroyOnLoad = true },
                "Configs/PostProcessing/VolumeSetting");

            // The hit spark is registered with the HitParticles label as well as under its
            // address.
            var spark = SceneManager.CreatePrefab(() => new GameObject("HitSpark").AddComponent<ParticleSystem>());
            Addressables.AddAsset("Particles/HitSpark", spark.gameObject, "HitParticles");

            Addressables.AddAsset("UI/BattleActionDecision", SceneManager.CreatePrefab(DecisionPanel));
            // Each UI prefab builder fills the panel's private text fields with TextMeshProUGUI
            // children made by Text.
            Addressables.AddAsset("UI/BattleTimeline", SceneManager.CreatePrefab(() =>
            {
                var panel = new GameObject("BattleTimelinePanel").AddComponent<BattleTimelinePanel>();
                Serialize(panel, "frameText", Text(panel.transform, "FrameText"));
                Serialize(panel, "previousActionText", Text(panel.transform, "PreviousActionText"));
                return panel.gameObject;
            }));
            Addressables.AddAsset("UI/EntityHealthBar", SceneManager.CreatePrefab(() =>
            {
                var panel = new GameObject("EntityHealthBar").AddComponent<EntityHealthPanel>();
                Serialize(panel, "healthText", Text(panel.transform, "HealthText"));
                Serialize(panel, "healthBar", Child(panel.transform, "HealthBar", Vector3.zero).AddComponent<Image>());
                Serialize(panel, "criticalColor", Color.red);
                Serialize(panel, "fullColor", Color.green);
                Serialize(panel, "deadColor", Color.gray);
                // The colors and the 0.3 critical fraction are written as the editor would store
                // them on the prefab.
                Serialize(panel, "criticalPercent", 0.3f);
                return panel.gameObject;
            }));
        }

        /// <summary>
        /// Adds a TextMeshProUGUI on a new child at the parent's origin and returns it typed as its
        /// TMP_Text base.
        /// </summary>
        private static TMP_Text Text(Transform parent, string name) =>
            Child(parent, name, Vector3.zero).AddComponent<TextMeshProUGUI>();

        /// <summary>
        /// The button gets no parent, unlike the Buttons root, so it is not part of the panel's
        /// hierarchy; the panel only references it through actionButtonPrefab.
        /// </summary>
        private static GameObject DecisionPanel()
        {
            var panel = new GameObject("BattleActionDecisionPanel").AddComponent<BattleActionDecisionPanel>();
            var button = new GameObject("ActionButton").AddComponent<Button>();
            Text(button.transform, "Label");
            Serialize(panel, "actionButtonPrefab", button);
            Serialize(panel, "buttonsRoot", Child(panel.transform, "Buttons", Vector3.zero).transform);
            return panel.gameObject;
        }
    }
}
