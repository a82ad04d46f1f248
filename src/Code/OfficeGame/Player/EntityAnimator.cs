/*
 * Exposes a serialized Animator, which GameWorld fills with the fighter's Model animator.
 */
using UnityEngine;

namespace Code.OfficeGame.Player
{
    public class EntityAnimator : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        public Animator Animator => animator;
    }
}
