/*
 * Saves and restores per-entity state for previews: the decision result, the action data and the
 * entity snapshot. GetSnapshots clears all stored state first, so only the latest capture can be
 * restored. RestoreFromSnapshots writes stored copies back into the caller's dictionaries and
 * entities, which means GetSnapshots must have run before it.
 */
using System.Collections.Generic;
using Code.Game.Entities;
using Code.OfficeGame.BattleMode.Actions;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Snapshots
{
    public class SnapshotUtilityNonStatic
    {
        private Dictionary<EntityId, BattleActionData> actionDataSnapshots = new();
        private Dictionary<EntityId, BattleActionDecisionResult> resultsSnapshots = new();
        private Dictionary<EntityId, EntitySnapshot> entitySnapshots = new();

        public void GetSnapshots(Dictionary<EntityId, EntityProperties> entities,
            Dictionary<EntityId, BattleActionDecisionResult> actionDecisionResults,
            Dictionary<EntityId, BattleActionData> battleActionDatas)
        {
            resultsSnapshots.Clear();
            actionDataSnapshots.Clear();
            entitySnapshots.Clear();

            foreach (var (id, entity) in entities)
            {
                // Entities without both a decision result and action data are left unsnapshotted,
                // and their preview visuals are turned off.
                if (!actionDecisionResults.TryGetValue(id, out var result) ||
                    !battleActionDatas.TryGetValue(id, out var actionData))
                {
                    entity.EntityPreviewVisuals.ShowPreviewState(false);
                    continue;
                }

                entity.EntityPreviewVisuals.ShowPreviewState(true);
                resultsSnapshots[id] = result.GetSnapshot();
                actionDataSnapshots[id] = actionData.GetSnapshot();
                entitySnapshots[id] = entity.GetSnapshot();
            }
        }

        public void RestoreFromSnapshots(Dictionary<EntityId, EntityProperties> entities,
            Dictionary<EntityId, BattleActionDecisionResult> actionDecisionResults,
            Dictionary<EntityId, BattleActionData> battleActionDatas)
        {
            foreach (var (id, entity) in entities)
            {
                // Entities that were not captured in the last GetSnapshots are left untouched.
                if (!resultsSnapshots.TryGetValue(id, out var result) ||
                    !actionDataSnapshots.TryGetValue(id, out var actionData))
                    continue;

                // The live entries are read only for logging, and restoring proceeds either way.
                if (actionDecisionResults.TryGetValue(id, out var realResult) &&
                    battleActionDatas.TryGetValue(id, out var realActionData))
                {
                    Debug.Log($"Restoring {result.ActionType} of {realResult.ActionType} for {id}");
                    Debug.Log($"Also {actionData} of {realActionData} for {id}");
                }
                else
                {
                    Debug.Log($"Something gone wrong for {id}, Restoring {result.ActionType} Also {actionData}");
                }

                // Stored snapshots are passed through GetSnapshot again rather than inserted
                // directly. This keeps the stored instance out of the live dictionaries, as long
                // as that call returns a new object.
                actionDecisionResults[id] = result.GetSnapshot();
                battleActionDatas[id] = actionData.GetSnapshot();
                // An entity snapshot was stored together with the result and data above, so this
                // key exists for the same ids.
                entity.RestoreSnapshot(entitySnapshots[id]);
            }
        }
    }
}    
