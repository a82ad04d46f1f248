/*
 * Runs a player melee attack frame by frame on the battle timeline. The first tick starts an
 * animator crossfade with root motion. The transition frames that follow turn the character toward
 * the decided rotation. A window of frames checks hitboxes and sends attack requests that carry a
 * forced stagger reaction. Once the frame count reaches the total, the animator returns to the
 * walk state and the action is marked finished. Per-attack progress is kept in the
 * AttackBattleActionData that MountAndGetFrames creates.
 */
using Code.Infrastructure.Particles;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.HitBoxes;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;
using Code.Game.Entities;
using Code.Infrastructure.Utils;
using System.Linq;

namespace Code.OfficeGame.BattleMode.Actions.Attacks
{
    public class BattleActionPlayerAttackMMA : BattleAction
    {
        private AttackActionConfig _attackConfig;
        private IParticleService _particleService;
        public int EntryStateHash => Animator.StringToHash("WalkBlend");

        public BattleActionPlayerAttackMMA(MultipleConfig<BattleActionParameters> parameters,
            IParticleService particleService)
        {
            _particleService = particleService;
            // The config entry whose ActionType matches this action's type is cast to
            // AttackActionConfig; SingleOrDefault throws if more than one entry matches.
            _attackConfig =
                (AttackActionConfig)parameters.Configs.SingleOrDefault(x => x.ActionType == ActionType);
        }

        public override BattleActionType ActionType => BattleActionType.PlayerAttackMMA;

        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult,
            BattleActionData battleActionData)
        {
            AttackBattleActionData data = battleActionData as AttackBattleActionData;
            RotationBattleActionDeciderResult attackDecision = default;
            // Without attack data or a rotation decision the action ends at once.
            if (data == null || (attackDecision = battleActionDecisionResult as RotationBattleActionDeciderResult) == null)
            {
                battleActionData.Finished = true;
                return;
            }

            if (data.CurrentFrame == 0)
            {
                data.TransitionFrames = _attackConfig.TransitionFrames;
                data.TotalFrames = _attackConfig.TotalFrames;
                entity.SyncRootMotionToMotor(true);
                var animator = entity.animator;
                animator.applyRootMotion = true;
                // The crossfade length is in seconds: if TickDelta were 1/60, 6 transition frames
                // would give 0.1 s.
                var transitionDuration = data.TransitionFrames * BattleTimeline.TickDelta;
                animator.CrossFadeInFixedTime(_attackConfig.StateHash, transitionDuration);
            }
            else if (data.CurrentFrame <= data.TransitionFrames && data.TransitionFrames > 0)
            {
                // t rises linearly to 1, e.g. 0.25, 0.5, 0.75, 1 over 4 transition frames. Because
                // each step lerps from the current rotation, the turn eases out and lands exactly
                // on the target at the last transition frame.
                float t = (float)data.CurrentFrame / data.TransitionFrames;
                var quat = Quaternion.Lerp(
                    entity.KinematicCharacterMotor.TransientRotation,
                    attackDecision.Rotation,
                    t
                );
                entity.KinematicCharacterMotor.SetRotation(quat, true);
            }

            // The frame is incremented before the hit check, so the window is compared against
            // frames 1 and up; with HitboxStartFrame 5, checks begin on the tick that started at
            // frame 4.
            data.CurrentFrame++;
            if (data.CurrentFrame >= _attackConfig.HitboxStartFrame && data.CurrentFrame <= _attackConfig.HitboxEndFrame)
            {
                // Both the configured body part and the right ankle report hits to OnEnemyHit.
                entity.EntityHitBoxes.CheckHitsForCurrentFrame(OnEnemyHit, _attackConfig.AttackingBodyPart);
                entity.EntityHitBoxes.CheckHitsForCurrentFrame(OnEnemyHit, HitBoxPartType.RAnkle);
            }

            if (data.CurrentFrame >= data.TotalFrames)
            {
                var animator = entity.animator;
                entity.SyncRootMotionToMotor(true);
                animator.Play(EntryStateHash, 0, 0f);
                // Update(0) applies the entry state right away instead of on the next animator
                // update.
                animator.Update(0f);
                battleActionData.Finished = true;
            }
        }

        public override DeciderType DeciderType => DeciderType.Rotation;

        public override BattleActionData MountAndGetFrames(EntityProperties entity,
            BattleActionDecisionResult result)
        {
            // Only TotalFrames is set here; TransitionFrames is filled in on the first Tick.
            var data = new AttackBattleActionData();
            data.TotalFrames = _attackConfig.TotalFrames;
            return data;
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData,
            BattleActionDecisionResult result)
        {
        }

        private void OnEnemyHit(Collider attacker, Collider enemyCollider)
        {
            var enemyId = enemyCollider.GetComponentInParent<EntityProperties>().GetEntityId();
            var attackerId = attacker.GetComponentInParent<EntityProperties>().GetEntityId();
            var direction = attacker.transform.TransformDirection(_attackConfig.LocalKnockbackDirection);
            // Zeroing y before Normalize keeps the knockback horizontal with unit length, e.g. (0,
            // 0.6, 0.8) becomes (0, 0, 1); a straight-up direction normalizes to zero.
            direction.y = 0;
            direction.Normalize();
            var stunActionData = new StuggerActionData()
            {
                TotalFrames = _attackConfig.StuggerFrames,
                CurrentFrame = 0,
                KnockbackDirection = direction,
                KnockbackSpeed = _attackConfig.KnockbackSpeed,
                KnockbackDistance = _attackConfig.KnockbackDistance
            };
            var stunDecisionResult = new AsIsBattleActionDeciderResult() { ActionType = BattleActionType.Stugger };
            EntityAttackedData data = new EntityAttackedData()
                { ForcedActionData = stunActionData, ForcedDecisionResult = stunDecisionResult,
                    Damage = _attackConfig.Damage};
            // The stagger action and its as-is decision are handed to the timeline together with
            // the damage.
            battleTimeline.AttackRequest(attackerId, enemyId, data);
            // Emits 15 hit particles at the enemy collider's position.
            _particleService.EmitOneShot(new ParticlePartitionIDPair(ParticlePartition.HitParticles, 0),
                15, enemyCollider.transform.position, Quaternion.identity);
        }
    }
}
