// Stand-in for Unity's Animator: a plain state holder (layers, states, crossfades, parameters), no clips or root motion data.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum DurationUnit { Fixed, Normalized }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
    }

    public readonly struct AnimatorStateInfo
    {
        public readonly int fullPathHash, shortNameHash;
        public readonly float normalizedTime, length;

        /// <summary>
        /// fullPathHash equals the short name hash here; in real Unity the full path also includes
        /// the layer name.
        /// </summary>
        public AnimatorStateInfo(int hash, float time) => (fullPathHash, shortNameHash, normalizedTime, length) = (hash, hash, time, 1f);

        public bool IsName(string name) => Animator.StringToHash(name) == fullPathHash;
    }

    public readonly struct AnimatorTransitionInfo
    {
        public readonly float normalizedTime, duration;
        public readonly DurationUnit durationUnit;

        public AnimatorTransitionInfo(float time, float duration, DurationUnit unit) =>
            (normalizedTime, this.duration, durationUnit) = (time, duration, unit);
    }

    public class Animator : Behaviour
    {
        private struct Layer
        {
            public int Default, State, Next;
            public float Time, NextTime, Elapsed, Duration, Weight;
            public bool InTransition;
            public DurationUnit Unit;
        }

        private Layer[] _layers = [];
        private List<AnimatorControllerParameter> _parameters = new();
        private double[] _values = [];

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public int layerCount => _layers.Length;
        public int parameterCount => _parameters.Count;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void AddLayer(string defaultStateName)
        {
            Array.Resize(ref _layers, _layers.Length + 1);
            _layers[^1] = Fresh(StringToHash(defaultStateName), _layers.Length - 1);
        }

        private static Layer Fresh(int hash, int layer) => new() { Default = hash, State = hash, Weight = layer == 0 ? 1 : 0 };

        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            _parameters.Add(new AnimatorControllerParameter { name = name, type = type });
            Array.Resize(ref _values, _values.Length + 1);
        }

        public AnimatorControllerParameter GetParameter(int index) => _parameters[index];
        public bool IsParameterControlledByCurve(int id) => false;

        private int Find(int id) => _parameters.FindIndex(p => p.nameHash == id);
        /// <summary>
        /// A name that matches no parameter reads as 0 and its writes are dropped silently here;
        /// real Unity logs a warning that the parameter does not exist.
        /// </summary>
        private double Get(int id) => Find(id) is var i && i >= 0 ? _values[i] : 0;

        private void Set(int id, double value)
        {
            if (Find(id) is var i && i >= 0) _values[i] = value;
        }

        public float GetFloat(int id) => (float)Get(id);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public void SetFloat(int id, float value) => Set(id, value);
        public void SetFloat(string name, float value) => Set(StringToHash(name), value);
        public int GetInteger(int id) => (int)Get(id);
        public void SetInteger(int id, int value) => Set(id, value);
        public bool GetBool(int id) => Get(id) != 0;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public void SetBool(int id, bool value) => Set(id, value ? 1 : 0);
        public void SetTrigger(int id) => Set(id, 1);
        public void SetTrigger(string name) => Set(StringToHash(name), 1);
        public void ResetTrigger(int id) => Set(id, 0);
        public void ResetTrigger(string name) => Set(StringToHash(name), 0);

        private bool Has(int layer) => layer >= 0 && layer < _layers.Length;
        public float GetLayerWeight(int layer) => Has(layer) ? _layers[layer].Weight : 0f;

        public void SetLayerWeight(int layer, float weight)
        {
            // Layer 0 accepts a new weight here, while real Unity always keeps the base layer at
            // weight 1.
            if (Has(layer)) _layers[layer].Weight = weight;
        }

        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // A layer of -1 becomes layer 0 here; real Unity treats -1 as the first layer that
            // holds that state.
            if (!Has(layer = Math.Max(layer, 0))) return;
            ref Layer l = ref _layers[layer];
            if (!float.IsNegativeInfinity(normalizedTime)) l.Time = normalizedTime;
            else if (l.State != stateNameHash) l.Time = 0f;
            l.State = stateNameHash;
            l.InTransition = false;
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) =>
            StartTransition(stateHashName, normalizedTransitionDuration, DurationUnit.Normalized, layer,
                float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration) =>
            StartTransition(stateHashName, fixedTransitionDuration, DurationUnit.Fixed, -1, 0f);

        // Every state lasts 1 s: normalized and fixed times are the same number.
        private void StartTransition(int hash, float duration, DurationUnit unit, int layer, float offset)
        {
            if (duration <= 0f)
                Play(hash, layer, offset);
            else if (Has(layer = Math.Max(layer, 0)))
                _layers[layer] = _layers[layer] with
                {
                    InTransition = true, Next = hash, NextTime = offset, Elapsed = 0f, Duration = duration, Unit = unit
                };
        }

        /// <summary>
        /// The animator advances only when this is called; a real Animator updates itself each
        /// frame while enabled.
        /// </summary>
        public void Update(float deltaTime)
        {
            float step = deltaTime * speed;
            for (int i = 0; i < _layers.Length; i++)
            {
                ref Layer l = ref _layers[i];
                l.Time += step;
                if (!l.InTransition) continue;
                l.NextTime += step;
                l.Elapsed += step;
                if (l.Elapsed < l.Duration) continue;
                l.State = l.Next;
                l.Time = l.NextTime;
                l.InTransition = false;
            }
        }

        public bool IsInTransition(int layer) => Has(layer) && _layers[layer].InTransition;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            Has(layer) && _layers[layer] is var l ? new(l.State, l.Time) : default;

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) =>
            IsInTransition(layer) && _layers[layer] is var l ? new(l.Next, l.NextTime) : default;

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layer) =>
            IsInTransition(layer) && _layers[layer] is var l ? new(l.Elapsed / l.Duration, l.Duration, l.Unit) : default;

        public void Rebind()
        {
            for (int i = 0; i < _layers.Length; i++)
                _layers[i] = Fresh(_layers[i].Default, i);
            Array.Clear(_values);
        }
    }
}
