/*
 * Value type for one beat at a sample position, beat type and lane, equal only when all three
 * fields match.
 */
using System;

namespace Code.Game.Minigames.MusicGame
{
    [Serializable]
    public struct BeatNode : IEquatable<BeatNode>
    {
        public int sampleIndex;
        public BeatType type;
        public int laneIndex;

        public bool Equals(BeatNode other) =>
            sampleIndex == other.sampleIndex && type == other.type && laneIndex == other.laneIndex;

        /// <summary>
        /// Hashes the same fields Equals compares, so equal nodes hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(sampleIndex, (int)type, laneIndex);
    }
}
