/*
 * Drives a battle as a fixed 60-tick-per-second simulation that pauses whenever an entity's
 * current action finishes. At each pause it asks the player panel, an enemy decider or a default
 * for that entity's next action, then resumes. Per-entity state lives in two dictionaries keyed by
 * EntityId, the decision result and the action data, which every simulation, attack and preview
 * step reads and rewrites. Each tick advances actions, animators, kinematic characters and physics
 * by hand, then resolves attacks queued through AttackRequest during that tick. While a player is
 * choosing, a preview replays the timeline from a snapshot in a loop, and the SemaphoreSlim makes
 * a new preview wait until the old one has restored the real state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Code.Game.OfficeGame.BattleMode;
using Code.Game.OfficeGame.Entities;
using Code.Infrastructure.Camera;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.AI;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Effects;
using Code.OfficeGame.BattleMode.Snapshots;
using Code.OfficeGame.BattleMode.UI;
using Cysharp.Threading.Tasks;
using KinematicCharacterController;
using R3;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Timeline
{
    public class BattleTimeline
    {
        /// <summary>
        /// Every simulation step, real or preview, advances entities, animators and physics by
        /// exactly TickDelta, so results do not depend on the display frame rate.
        /// </summary>
        public const int TicksPerSecond = 60;
        public const float TickDelta = 1f / TicksPerSecond;

        /// <summary>
        /// Counts only ticks of the real timeline; preview replays leave it unchanged, and
        /// RunBattleLoopAsync resets it to 0 at each start.
        /// </summary>
        public ReadOnlyReactiveProperty<int> CurrentBattleFrame => _currentBattleFrame;

        private readonly ReactiveProperty<int> _currentBattleFrame = new(0);

        private readonly BattleTimelinePanel _timelinePanel;

        private DisposableBag _battleSubscriptions;
        private Dictionary<BattleActionType, BattleAction> _battleActions;
        private Dictionary<DeciderType, BattleActionDecider> _battleActionDeciders;
        private Dictionary<EnemyDeciderTypes, EnemyDecider> _enemyDeciders;

        private Dictionary<EntityId, EntityProperties> _entities;
        /// <summary>
        /// Together with _battleActionDatas this holds each entity's current action. An entity
        /// missing from either dictionary is skipped by SimulateSingleFrame, and entries can be
        /// replaced mid-action by attacks or by previews.
        /// </summary>
        private Dictionary<EntityId, BattleActionDecisionResult> _actionDecisionResults = new();

        private Dictionary<EntityId, BattleActionData> _battleActionDatas = new();

        /// <summary>
        /// Holds one saved copy of the entity and action state. It is taken when a preview starts,
        /// restored before each replay and restored once more when the preview ends.
        /// </summary>
        private SnapshotUtilityNonStatic _snapshotUtility = new();

        /// <summary>
        /// Has a count of one. A running preview holds it and releases it in its finally block
        /// after restoring state, so acquiring it proves no preview is still mutating the
        /// dictionaries.
        /// </summary>
        private SemaphoreSlim _preview = new(1, 1);

        /// <summary>
        /// Attacks queued during a tick. They are resolved and cleared after physics in the same
        /// SimulateSingleFrame call, and a second request with the same data object is ignored.
        /// </summary>
        private List<EntityAttackedData> _attackRequests = new();

        private BattleActionDecisionPanel _battleActionDecisionPanel;

        private CameraStateMachine _cameraStateMachine;

        /// <summary>
        /// Gives each action a back-reference to this timeline before indexing it. A second action
        /// or decider with the same type key makes Add or ToDictionary throw ArgumentException.
        /// </summary>
        public BattleTimeline(
            BattleTimelinePanel timelinePanel,
            IEnumerable<BattleAction> battleActions,
            IEnumerable<BattleActionDecider> battleActionDeciders,
            IEnumerable<EnemyDecider> enemyDeciders,
            BattleActionDecisionPanel battleActionDecisionPanel,
            CameraStateMachine cameraStateMachine
        )
        {
            _cameraStateMachine = cameraStateMachine;
            _battleActionDecisionPanel = battleActionDecisionPanel;
            _timelinePanel = timelinePanel;
            _battleActions = new Dictionary<BattleActionType, BattleAction>();
            foreach (var battleAction in battleActions)
            {
                battleAction.SetBattleTimeline(this);
                _battleActions.Add(battleAction.ActionType, battleAction);
            }

            _battleActionDeciders = battleActionDeciders.ToDictionary(x => x.DeciderType);
            _enemyDeciders = enemyDeciders.ToDictionary(x => x.EnemyDeciderType);
        }

        /// <summary>
        /// Entity ids must be unique or ToDictionary throws. Every entity is asked for an action
        /// first; the loop then alternates between playing until some actions finish and asking
        /// only those entities again, until cancellation.
        /// </summary>
        public async UniTask RunBattleLoopAsync(List<EntityProperties> entities, CancellationToken ctx)
        {
            _entities = entities.ToDictionary(x => x.GetEntityId());

            _currentBattleFrame.Value = 0;
            _battleSubscriptions = new();

            try
            {
                // Pushes each frame number to the timeline panel. The subscription is disposed in
                // the finally below, so it ends with the run even on cancellation or an exception.
                _currentBattleFrame.Subscribe(_timelinePanel.OnFrameTick).AddTo(ref _battleSubscriptions);

                await DecideActions(_entities.Keys.ToArray(), ctx);

                while (!ctx.IsCancellationRequested)
                {
                    var entitiesNeedOrders = await PlayTimelineUntilPause(ctx);
                    await DecideActions(entitiesNeedOrders, ctx);
                }
            }
            finally
            {
                _battleSubscriptions.Dispose();
            }
        }

        /// <summary>
        /// Returns as soon as a tick leaves at least one living entity with a finished action,
        /// after calling Finish on each of them. Their dictionary entries stay in place for
        /// DecideActions to overwrite.
        /// </summary>
        private async UniTask<EntityId[]> PlayTimelineUntilPause(CancellationToken ctx)
        {
            var accumulator = 0f;

            while (!ctx.IsCancellationRequested)
            {
                await UniTask.Yield(PlayerLoopTiming.Update, ctx);

                // Real elapsed time, ignoring Time.timeScale, is clamped to 0.1 s, so a long hitch
                // runs at most six ticks in one frame. For example, 0.025 s gives one tick and
                // carries about 0.0083 s to the next frame.
                accumulator += Mathf.Min(Time.unscaledDeltaTime, 0.1f);

                while (accumulator >= TickDelta)
                {
                    accumulator -= TickDelta;

                    // Incremented before the tick, so subscribers see the number of the frame
                    // being simulated.
                    _currentBattleFrame.Value++;

                    var readyEntities = SimulateSingleFrame(_entities);

                    if (readyEntities.Length > 0)
                    {
                        foreach (var entityId in readyEntities)
                        {
                            Debug.Log($"Entity {entityId} is real ready");

                            _battleActions[_actionDecisionResults[entityId].ActionType].Finish(
                                _entities[entityId],
                                _battleActionDatas[entityId],
                                _actionDecisionResults[entityId]
                            );
                        }

                        return readyEntities;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replays the next frameCount ticks from one snapshot, over and over, until the token is
        /// canceled. The caller must already hold _preview, since every exit path, including the
        /// frameCount check, releases it.
        /// </summary>
        private async UniTask PreviewBattleLoopAsync(
            int frameCount,
            Dictionary<EntityId, EntityProperties> entities,
            CancellationToken ctx
        )
        {
            if (frameCount <= 0)
            {
                try
                {
                    throw new Exception("FrameCount must be > 0");
                }
                finally
                {
                    _preview.Release();
                }
            }

            // Taken once, before the loop, so each replay and the final restore start from the
            // state the preview began with.
            _snapshotUtility.GetSnapshots(entities, _actionDecisionResults, _battleActionDatas);

            try
            {
                while (!ctx.IsCancellationRequested)
                {
                    _snapshotUtility.RestoreFromSnapshots(entities, _actionDecisionResults, _battleActionDatas);

                    await PlayTimelineForCertainFrames(frameCount, ctx).AttachExternalCancellation(ctx);
                }
            }
            finally
            {
                // Restores the real state that the replays moved and removed entries from, and
                // hides the preview visuals, before releasing the semaphore the decision code
                // waits on.
                _snapshotUtility.RestoreFromSnapshots(entities, _actionDecisionResults, _battleActionDatas);

                foreach (var (entityId, entity) in entities)
                    entity.EntityPreviewVisuals.HidePreviewState();

                _preview.Release();
            }
        }

        /// <summary>
        /// Uses the same replay loop as the frame-count overload, but each pass ends when the given
        /// entity's action finishes. The player therefore sees that action play out repeatedly
        /// while adjusting it.
        /// </summary>
        private async UniTask PreviewBattleLoopAsync(
            EntityId entityId,
            Dictionary<EntityId, EntityProperties> entities,
            CancellationToken ctx)
        {
            _snapshotUtility.GetSnapshots(entities, _actionDecisionResults, _battleActionDatas);

            try
            {
                while (!ctx.IsCancellationRequested)
                {
                    _snapshotUtility.RestoreFromSnapshots(entities, _actionDecisionResults, _battleActionDatas);

                    await PlayTimelineUntilThatSpecific(entityId, ctx).AttachExternalCancellation(ctx);
                }
            }
            finally
            {
                _snapshotUtility.RestoreFromSnapshots(entities, _actionDecisionResults, _battleActionDatas);

                foreach (var (_, entity) in entities)
                    entity.EntityPreviewVisuals.HidePreviewState();

                _preview.Release();
            }
        }

        /// <summary>
        /// Preview-only stepping that leaves CurrentBattleFrame untouched. It stops after
        /// frameCount ticks or on cancellation, which SuppressCancellationThrow turns into a quiet
        /// break instead of an exception.
        /// </summary>
        private async UniTask PlayTimelineForCertainFrames(int frameCount, CancellationToken ctx)
        {
            var accumulator = 0f;
            var counter = frameCount;

            while (counter > 0 && !ctx.IsCancellationRequested)
            {
                var isCanceled =
                    await UniTask.Yield(PlayerLoopTiming.Update, ctx).SuppressCancellationThrow();
                if (isCanceled) break;

                accumulator += Mathf.Min(Time.unscaledDeltaTime, 0.1f);

                while (accumulator >= TickDelta
                       && counter > 0
                       && !ctx.IsCancellationRequested
                      )
                {
                    accumulator -= TickDelta;

                    counter--;

                    var readyEntities = SimulateSingleFrame(_entities);

                    if (readyEntities.Length > 0)
                    {
                        foreach (var entityId in readyEntities)
                        {
                            var decisionResult = _actionDecisionResults[entityId];
                            var battleActionType = decisionResult.ActionType;

                            Debug.Log($"Entity {entityId} is preview ready {battleActionType}");

                            _battleActions[battleActionType].Finish(
                                _entities[entityId],
                                _battleActionDatas[entityId],
                                _actionDecisionResults[entityId]
                            );

                            // Finished entities lose their entries so they stop being ticked for
                            // the rest of this replay, since no new decision is made during a
                            // preview. The snapshot restore puts the entries back.
                            _battleActionDatas.Remove(entityId);
                            _actionDecisionResults.Remove(entityId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replays ticks until one in which specificEntityId is among the ready entities. If that
        /// entity never becomes ready, it runs until cancellation.
        /// </summary>
        private async UniTask PlayTimelineUntilThatSpecific(EntityId specificEntityId, CancellationToken ctx)
        {
            var accumulator = 0f;

            while (!ctx.IsCancellationRequested)
            {
                var isCanceled =
                    await UniTask.Yield(PlayerLoopTiming.Update, ctx).SuppressCancellationThrow();
                if (isCanceled) break;

                accumulator += Mathf.Min(Time.unscaledDeltaTime, 0.1f);

                while (accumulator >= TickDelta
                       && !ctx.IsCancellationRequested
                      )
                {
                    accumulator -= TickDelta;

                    var readyEntities = SimulateSingleFrame(_entities);

                    if (readyEntities.Length > 0)
                    {
                        foreach (var entityId in readyEntities)
                        {
                            var decisionResult = _actionDecisionResults[entityId];
                            var battleActionType = decisionResult.ActionType;

                            Debug.Log($"Entity {entityId} is preview ready {battleActionType}");

                            _battleActions[
                                _actionDecisionResults[entityId].ActionType
                            ].Finish(
                                _entities[entityId],
                                _battleActionDatas[entityId],
                                _actionDecisionResults[entityId]
                            );

                            _battleActionDatas.Remove(entityId);
                            _actionDecisionResults.Remove(entityId);
                        }

                        // Checked after every ready entity has been finished and removed, so other
                        // entities finishing on the same tick are handled too.
                        if (readyEntities.Contains(specificEntityId)) return;
                    }
                }
            }
        }

        /// <summary>
        /// WON'T TOUCH ENTITIES THAT HAVE NO DATA ABOUT ACTIONS NOW
        /// </summary>
        /// <param name="inEntities"></param>
        /// <returns>List of entities, that ready to get new action </returns>
        private EntityId[] SimulateSingleFrame(Dictionary<EntityId, EntityProperties> inEntities)
        {
            // Only entities with both a decision result and action data are ticked. Dead entities
            // still qualify, because ProcessAttackRequests gives them None data with an AsIs
            // result.
            foreach (var (entityId, entity) in inEntities)
            {
                if (!_actionDecisionResults.TryGetValue(entityId, out var actionDecisionResult) ||
                    !_battleActionDatas.TryGetValue(entityId, out var actionData)
                   )
                    continue;

                _battleActions[actionDecisionResult.ActionType].Tick(
                    TickDelta,
                    entity,
                    actionDecisionResult,
                    actionData
                );
                // The animator is stepped manually by the same TickDelta, so animation stays in
                // step with the simulated action, including during previews.
                entity.animator.Update(TickDelta);
            }

            // Kinematic characters and then physics each advance one tick here, after every action
            // has set its inputs for the tick. SyncTransforms follows so transform changes are
            // visible to later queries.
            KinematicCharacterSystem.Simulate(
                TickDelta,
                KinematicCharacterSystem.CharacterMotors,
                KinematicCharacterSystem.PhysicsMovers
            );

            Physics.Simulate(TickDelta);
            Physics.SyncTransforms();

            // Runs after physics, so hits produced during this tick change health and replace the
            // defender's action before readiness is checked.
            ProcessAttackRequests();

            // Ready means the action data reports Finished and the entity is alive. An entity
            // whose action was just replaced by forced attack data is ready only if that new data
            // is already finished.
            return _battleActionDatas
                  .Where(x => x.Value.Finished)
                  .Where(x => !inEntities[x.Key].EntityHealth.IsDead)
                  .Select(x => x.Key)
                  .ToArray();
        }

        /// <summary>
        /// Asks each entity in turn, awaiting one decision before the next, and overwrites both of
        /// its entries with the result. Player panels therefore open for one entity at a time, in
        /// array order.
        /// </summary>
        private async UniTask DecideActions(EntityId[] entities, CancellationToken ctx)
        {
            foreach (var entityId in entities)
            {
                var (decisionResult, battleActionData) = await DecideAction(ctx, _entities[entityId]);
                _actionDecisionResults[entityId] = decisionResult;
                _battleActionDatas[entityId] = battleActionData;
            }
        }

        private async UniTask<(BattleActionDecisionResult, BattleActionData)> DecideAction(
            CancellationToken ctx,
            EntityProperties entity
        )
        {
            // Good entities are decided through the player UI, and ChaoticEvil ones by the enemy
            // decider selected by their DeciderType. Any other team gets a fixed AsIs result with
            // None data. A null from either decider throws.
            if (entity.TeamData.Team == EntityTeam.Good)
            {
                var (decisionResult, actionData) = await DecideForPlayer(ctx, entity);
                if (decisionResult == null || actionData == null)
                    throw new ArgumentNullException(nameof(decisionResult));
                return (decisionResult, actionData);
            }

            if (entity.TeamData.Team == EntityTeam.ChaoticEvil)
            {
                var (enemyDecisionResult, enemyActionData) = await _enemyDeciders[entity.TeamData.DeciderType]
                   .DecideEnemy(ctx, entity, _battleActions);

                if (enemyDecisionResult == null || enemyActionData == null)
                    throw new ArgumentNullException(nameof(enemyDecisionResult));

                return (enemyDecisionResult, enemyActionData);
            }

            return (new AsIsBattleActionDeciderResult(), new NoneBattleActionData());
        }

        private async UniTask<(BattleActionDecisionResult, BattleActionData)> DecideForPlayer(
            CancellationToken ctx,
            EntityProperties entity
        )
        {
            _battleActionDecisionPanel.SetEntityInfo(entity.battleActionTypes);

            var decidedActionType = BattleActionType.None;

            BattleActionDecisionResult decisionResult = null;
            BattleActionData actionData = null;

            var entityId = entity.GetEntityId();

            // The entity's existing entries are snapshotted first, because previews below write
            // tentative entries for it. They are put back at the end, so the caller's
            // DecideActions sees the old state before storing the new pair.
            BattleActionData entityActionDataSnapshot = null;
            BattleActionDecisionResult entityResultSnapshot = null;

            if (_battleActionDatas.TryGetValue(entityId, out var battleActionData))
                entityActionDataSnapshot = battleActionData.GetSnapshot();

            if (_actionDecisionResults.TryGetValue(entityId, out var actionDecisionResult))
            {
                entityResultSnapshot = actionDecisionResult.GetSnapshot();
                _timelinePanel.SetPreviousActionText(entityResultSnapshot.ActionType.ToString());
            }

            // The outer loop repeats until an action type other than None is chosen. The inner
            // loop repeats the decider's decision while the result is Deciding, restarting a
            // preview after each pass.
            while (decidedActionType == BattleActionType.None && !ctx.IsCancellationRequested)
            {
                // While the action panel is open, the cursor is confined and the battle camera is
                // flagged as deciding; both are reversed when the decider takes over. The cast
                // requires the current camera state to be CameraBattleModeState.
                Cursor.lockState = CursorLockMode.Confined;
                ((CameraBattleModeState)_cameraStateMachine.CurrentBaseState).battleDeciding = true;

                await _battleActionDecisionPanel.Open(ctx);

                decidedActionType = await _battleActionDecisionPanel.GetDecision(ctx);

                if (decidedActionType == BattleActionType.None) continue;

                var deciderType = _battleActions[decidedActionType].DeciderType;

                _battleActionDeciders[deciderType].MountDecider(entity);
                // Unmounts the decider if the battle is canceled mid-decision. The registration is
                // disposed at the end of each outer iteration, after the explicit unmount.
                using var unmountOnCancel = ctx.Register(_battleActionDeciders[deciderType].UnmountDecider);

                var previewCancellationToken = new CancellationTokenSource();


                while (!ctx.IsCancellationRequested)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                    ((CameraBattleModeState)_cameraStateMachine.CurrentBaseState).battleDeciding = false;

                    await _battleActionDecisionPanel.Close(ctx);

                    decisionResult = await _battleActionDeciders[deciderType].GetDecision();

                    decisionResult.ActionType = decidedActionType;

                    // Stops any running preview, then waits for and immediately releases _preview.
                    // That wait completes only after the preview's finally has restored the
                    // snapshot, so MountAndGetFrames never runs against replayed state.
                    previewCancellationToken.Cancel();
                    previewCancellationToken.Dispose();

                    await _preview.WaitAsync(ctx);

                    _preview.Release();

                    actionData = _battleActions[decidedActionType].MountAndGetFrames(entity, decisionResult);

                    // Deciding stores the tentative action so the preview simulates it, then loops
                    // back to ask the decider again. CancelDecision clears the entity's entries
                    // and reopens the action panel. Any other code accepts the decision.
                    if (decisionResult.ResultCode == BattleActionDecisionResultCode.Deciding)
                    {
                        _actionDecisionResults[entityId] = decisionResult;
                        _battleActionDatas[entityId] = actionData;

                        previewCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(ctx);

                        // The semaphore is taken here and handed to the fire-and-forget preview,
                        // which releases it once its token is canceled.
                        await _preview.WaitAsync(previewCancellationToken.Token);

                        PreviewBattleLoopAsync(entityId, _entities, previewCancellationToken.Token).Forget();
                    }
                    else if (decisionResult.ResultCode == BattleActionDecisionResultCode.CancelDecision)
                    {
                        decidedActionType = BattleActionType.None;
                        _battleActionDatas.Remove(entityId);
                        _actionDecisionResults.Remove(entityId);
                        break;
                    }
                    else
                    {
                        break;
                    }
                }

                _battleActionDeciders[deciderType].UnmountDecider();
            }

            // Restores the entries from before the decision; these are null values when the entity
            // had none. DecideActions overwrites them right after with the returned pair.
            _battleActionDatas[entityId] = entityActionDataSnapshot;
            _actionDecisionResults[entityId] = entityResultSnapshot;

            return (decisionResult, actionData);
        }

        /// <summary>
        /// For each queued hit, the attacker's Attack effects and then the defender's Defense
        /// effects are applied to the damage before health is reduced.
        /// </summary>
        private void ProcessAttackRequests()
        {
            foreach (var attackedData in _attackRequests)
            {
                var attackerEntity = attackedData.Attacker;

                var defenderEntity = attackedData.Defender;

                // handle attack effects
                var attackEffects = attackerEntity.Effects
                                                  .Where(x => x.Type == EffectType.Attack)
                                                  .Select(x => (AttackEffect)x);

                var damage = attackedData.Damage;

                foreach (var effect in attackEffects)
                    effect.Apply(in damage);

                // handle defense effects
                var defenseEffects = defenderEntity.Effects
                                                   .Where(x => x.Type == EffectType.Defense)
                                                   .Select(x => (DefenseEffect)x);

                foreach (var effect in defenseEffects)
                    effect.Apply(in damage);

                defenderEntity.EntityHealth.GetDamage(damage, attackedData.HitBoxPartType);

                // The defender's current action is finished so it can wrap up, then replaced. A
                // dead defender gets None data with an AsIs result; any other defender gets the
                // forced data and result carried in the attack.
                var defenderId = attackedData.DefenderId;

                if (_battleActionDatas.TryGetValue(defenderId, out var data)
                    && _actionDecisionResults.TryGetValue(defenderId, out var result)
                   )
                    _battleActions[_actionDecisionResults[defenderId].ActionType]
                        .Finish(_entities[defenderId], data, result);

                Debug.Log($"{defenderEntity} got {damage} and {defenderEntity.EntityHealth.IsDead}");

                if (defenderEntity.EntityHealth.IsDead)
                {
                    var noneActionData = new NoneBattleActionData();
                    var noneActionDecisionResult = new AsIsBattleActionDeciderResult();

                    _battleActionDatas[defenderId] = noneActionData;
                    _actionDecisionResults[defenderId] = noneActionDecisionResult;
                    continue;
                }

                _battleActionDatas[defenderId] = attackedData.ForcedActionData;
                _actionDecisionResults[defenderId] = attackedData.ForcedDecisionResult;
            }

            // Cleared after the loop, so each request is processed in exactly one tick.
            _attackRequests.Clear();
        }

        /// <summary>
        /// Writes the ids and entity references into the shared data object. Both ids must be in
        /// the current battle's entities or the indexer throws KeyNotFoundException. The same
        /// object requested twice before processing is ignored.
        /// </summary>
        public void AttackRequest(EntityId attacker, EntityId defender, EntityAttackedData attackedData)
        {
            if (_attackRequests.Contains(attackedData)) return;

            attackedData.AttackerId = attacker;
            attackedData.DefenderId = defender;

            attackedData.Attacker = _entities[attacker];
            attackedData.Defender = _entities[defender];

            _attackRequests.Add(attackedData);
        }

        public void KillEntity(EntityId entityId)
        {
        }
    }
}
