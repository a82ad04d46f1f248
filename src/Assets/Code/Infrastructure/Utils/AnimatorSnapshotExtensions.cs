/*
 * Extension methods that let an Animator save and restore its state through AnimatorSnapshot, and
 * put its transform back to the parent's origin.
 */
using Code.OfficeGame.BattleMode.Actions;
using UnityEngine;

namespace Code.Infrastructure.Utils
{
    public static class AnimatorSnapshotExtensions
    {
        public static AnimatorSnapshot GetSnapshot(this Animator animator)
        {
            return AnimatorSnapshot.GetSnapshot(animator);
        }

        public static void RestoreSnapshot(this Animator animator, AnimatorSnapshot snapshot)
        {
            snapshot.RestoreTo(animator);
        }

        public static void ResetAnimatorPosition(this Animator animator)
        {
            // Root motion is turned off first so the animation cannot move the transform away from
            // the reset pose again.
            animator.applyRootMotion = false;
            animator.transform.localPosition = Vector3.zero;
            animator.transform.localRotation = Quaternion.identity;
        }
    }
}
