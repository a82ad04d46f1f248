/*
 * Holds the state of a movement action: a target pose, a navigation path with its corner array,
 * the index of the corner being walked to, and progress flags. GetSnapshot builds a separate
 * instance and RestoreSnapshot writes one back into this object. The Corners array is duplicated
 * in both directions, so later edits on one side never reach the other. The NavMeshPath is a
 * class, so the snapshot and the live data share the same path object.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class MovementBattleActionData : BattleActionData
    {
        public Vector3 Position;
        public Quaternion Rotation;

        public NavMeshPath Path;
        public Vector3[] Corners;
        public int CurrentCornerIndex;

        public bool WasStarted = false;
        public bool IsRotateOnly;
        public int CurrentFrame;

        public override BattleActionData GetSnapshot()
        {
            Vector3[] cornersCopy = null;
            
            // When there are no corners, the snapshot also holds null instead of an empty array.
            if (Corners != null)
            {
                cornersCopy = new Vector3[Corners.Length];
                System.Array.Copy(Corners, cornersCopy, Corners.Length);
            }
            
            return new MovementBattleActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished,
                Position = Position,
                Rotation = Rotation,
                Path = Path,
                Corners = cornersCopy,
                WasStarted = WasStarted,
                CurrentCornerIndex = CurrentCornerIndex,
                IsRotateOnly = IsRotateOnly,
                CurrentFrame = CurrentFrame
            };
        }
        
        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            if (snapshot is not MovementBattleActionData data) return;
      
            // These base fields are read through the untyped parameter, but it is the same object
            // as data, so the values are the same.
            TotalFrames = snapshot.TotalFrames;
            Finished = snapshot.Finished;
            CurrentFrame = data.CurrentFrame;
            
            Position = data.Position;
            Rotation = data.Rotation;
            Path = data.Path;
            CurrentCornerIndex = data.CurrentCornerIndex;
            WasStarted = data.WasStarted;
            IsRotateOnly = data.IsRotateOnly;
            
            if (data.Corners != null)
            {
                // The existing array is reused when the lengths match, which avoids an allocation.
                // For example, restoring 5 corners into a 5-slot array copies in place, while
                // restoring 5 into a 3-slot array first allocates a new 5-slot array.
                if (Corners == null || Corners.Length != data.Corners.Length)
                    Corners = new Vector3[data.Corners.Length];
                System.Array.Copy(data.Corners, Corners, data.Corners.Length);
            }
            else Corners = null;
        }
    }
}
