/*
 * Tests one body-part box collider against colliders on the HitBox layer for the current tick. It
 * reports each overlap that belongs to another root object through a callback.
 */
using System;
using System.Linq;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.HitBoxes
{
    public class EntityHitBoxes : MonoBehaviour
    {
        [SerializeField] 
        private HitBoxPartValue<BoxCollider>[] bodyParts;

        private LayerMask _hitBoxLayerMask;

        /// <summary>
        /// A reused buffer: at most 8 overlaps are reported per query, and any others are dropped.
        /// </summary>
        private readonly Collider[] _hitResults = new Collider[8];
        private void Awake()
        {
            _hitBoxLayerMask = LayerMask.GetMask("HitBox");
        }
        
        public void CheckHitsForCurrentFrame(Action<Collider, Collider> onNewTargetHit, HitBoxPartType hitBoxPartType)
        {
            BoxCollider boxCollider = bodyParts.First(x => x.PartType == hitBoxPartType).Value;
            
            Transform t = boxCollider.transform;
            // The debug box lasts one tick, so it is redrawn on every check.
            HitboxDrawer.DrawBox(boxCollider, Color.red, BattleTimeline.TickDelta);

            Vector3 center = t.TransformPoint(boxCollider.center);
            // Half extents include world scale: a size of 2 on a scale of 3 gives a half extent of
            // 3.
            Vector3 halfExtents = Vector3.Scale(boxCollider.size * 0.5f, t.lossyScale);
            // Triggers are included, so trigger hitboxes also register.
            int count = Physics.OverlapBoxNonAlloc(center, halfExtents, _hitResults, t.rotation, _hitBoxLayerMask, QueryTriggerInteraction.Collide);

            for (int i = 0; i < count; i++)
            {
                Collider target = _hitResults[i];
                // Colliders under the same root are the attacker's own hitboxes and are skipped.
                if (target.transform.root == transform.root) continue;
                
                onNewTargetHit?.Invoke(boxCollider, target);
            }
        }
    }
}
