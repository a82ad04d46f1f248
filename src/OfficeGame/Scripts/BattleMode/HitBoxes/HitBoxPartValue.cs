/*
 * Pairs a hitbox part with a value of any type; GameWorld uses it for colliders and damage
 * modifiers.
 */
using System;

namespace Code.OfficeGame.BattleMode.HitBoxes
{
    [Serializable]
    public struct HitBoxPartValue<T>
    {
        public HitBoxPartType PartType;
        public T Value;
    }
}
