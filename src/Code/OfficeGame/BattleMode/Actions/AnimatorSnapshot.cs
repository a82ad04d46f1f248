using System;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    /// <summary>
    /// Снимок состояния Animator для симуляции.
    /// Отслеживает основную анимацию (FullPathHash/NormalizedTime) и переход (NextFullPathHash/NextNormalizedTime),
    /// чтобы корректно воспроизводить запланированные анимации.
    /// </summary>
    public struct AnimatorSnapshot
    {
        public struct LayerStateSnapshot
        {
            public int FullPathHash;
            public float NormalizedTime;
            public float LayerWeight;
            public bool IsInTransition;
            public int NextFullPathHash;
            public float NextNormalizedTime;
            public float RemainingTransitionDuration;
        }

        public struct ParameterSnapshot
        {
            public int NameHash;
            public AnimatorControllerParameterType Type;
            public float FloatValue;
            public int IntValue;
            public bool BoolValue;
        }

        private LayerStateSnapshot[] _layers;
        private ParameterSnapshot[] _parameters;
        private Vector3 _localPosition;
        private Quaternion _localRotation;
        private float _speed;

        public static AnimatorSnapshot GetSnapshot(Animator animator)
        {
            var snapshot = new AnimatorSnapshot();
            snapshot.CaptureFrom(animator);
            return snapshot;
        }

        /// <summary>
        /// Сохраняет текущее состояние Animator.
        /// </summary>
        public void CaptureFrom(Animator animator)
        {
            // A null animator leaves any previously captured data untouched.
            if (animator == null)
                return;

            // Трансформ аниматора
            Transform t = animator.transform;
            // Local, not world, values are kept, so a restore puts the animator back relative to
            // its parent.
            _localPosition = t.localPosition;
            _localRotation = t.localRotation;
            _speed = animator.speed;

            // The arrays are reused when the size matches, to avoid allocating on every capture.
            // Copies of this struct share the same arrays, so capturing into one copy also
            // overwrites the other.
            int layerCount = animator.layerCount;
            // Выделяем массивы если размер не подходит
            if (_layers == null || _layers.Length != layerCount)
                _layers = new LayerStateSnapshot[layerCount];

            for (int i = 0; i < layerCount; i++)
            {
                // normalizedTime can exceed 1 for looped states; it is stored and later passed to
                // Play as is.
                AnimatorStateInfo current = animator.GetCurrentAnimatorStateInfo(i);
                bool inTransition = animator.IsInTransition(i);

                var layerSnapshot = new LayerStateSnapshot
                {
                    FullPathHash = current.fullPathHash,
                    NormalizedTime = current.normalizedTime,
                    LayerWeight = animator.GetLayerWeight(i),
                    IsInTransition = inTransition
                };

                // The transition fields stay zero for layers that are not transitioning.
                if (inTransition)
                {
                    AnimatorStateInfo next = animator.GetNextAnimatorStateInfo(i);
                    // GetAnimatorTransitionInfo в Unity 2020+ возвращает TransitionInfo (value type),
                    // используем доступные поля: normalizedTime и duration.
                    var transitionInfo = animator.GetAnimatorTransitionInfo(i);

                    layerSnapshot.NextFullPathHash = next.fullPathHash;
                    layerSnapshot.NextNormalizedTime = next.normalizedTime;

                    // Оставшаяся продолжительность перехода в секундах:
                    // если durationUnit == Fixed, duration — в секундах,
                    // иначе duration — доля от длительности текущего состояния.
                    float total = transitionInfo.durationUnit == DurationUnit.Fixed
                        ? transitionInfo.duration
                        : transitionInfo.duration * current.length;

                    // Оставшаяся доля = (1 - normalizedTime)
                    float remainingSeconds = total * (1f - transitionInfo.normalizedTime);
                    // The clamp keeps the value at 0 or above when the transition's normalizedTime
                    // has passed 1.
                    layerSnapshot.RemainingTransitionDuration = Mathf.Max(0f, remainingSeconds);
                }

                _layers[i] = layerSnapshot;
            }

            // Параметры аниматора
            int paramCount = animator.parameterCount;
            if (_parameters == null || _parameters.Length != paramCount)
                _parameters = new ParameterSnapshot[paramCount];

            for (int i = 0; i < paramCount; i++)
            {
                AnimatorControllerParameter p = animator.GetParameter(i);
                int nameHash = p.nameHash;

                var paramSnap = new ParameterSnapshot
                {
                    NameHash = nameHash,
                    Type = p.type
                };

                switch (p.type)
                {
                    case AnimatorControllerParameterType.Float:
                        paramSnap.FloatValue = animator.GetFloat(nameHash);
                        break;
                    case AnimatorControllerParameterType.Int:
                        paramSnap.IntValue = animator.GetInteger(nameHash);
                        break;
                    // A trigger is read with GetBool; true means it was still pending when
                    // captured.
                    case AnimatorControllerParameterType.Trigger:
                    case AnimatorControllerParameterType.Bool:
                        paramSnap.BoolValue = animator.GetBool(nameHash);
                        break;
                }

                _parameters[i] = paramSnap;
            }
        }

        /// <summary>
        /// Восстанавливает состояние Animator.
        /// </summary>
        public void RestoreTo(Animator targetAnimator)
        {
            // Restoring a snapshot that was never captured does nothing.
            if (targetAnimator == null || _layers == null)
                return;

            // ВАЖНО: сначала возвращаем аниматор в дефолтное состояние чтобы root motion и триггеры не
            // накладывались на предыдущее состояние перед записью сохранённых значений.
            targetAnimator.Rebind();

            // Отключаем root motion, чтобы аниматор не менял трансформ автоматически вовремя восстановления.
            // Сохраняем оригинальное значение и восстановим в конце функции.
            bool previousApplyRootMotion = targetAnimator.applyRootMotion;
            // This must stay off until the transform is written back at the end; otherwise the
            // Update(0) calls below could move it.
            targetAnimator.applyRootMotion = false;

            // Восстанавливаем служебный параметр скорости, чтобы таймеры совпадали.
            targetAnimator.speed = _speed;

            // 1) Параметры — сделаны до Play/CrossFade, чтобы контроллер "видел" состояния при воспроизведении.
            if (_parameters != null)
            {
                for (int i = 0; i < _parameters.Length; i++)
                {
                    var p = _parameters[i];
                    if (targetAnimator.IsParameterControlledByCurve(p.NameHash))
                    {
                        // Если параметр управляется кривой, установка его напрямую может конфликтовать с контроллером,
                        // поэтому пропускаем. (Boolean/trigger/float/integer controlled by curve are skipped.)
                        continue;
                    }

                    switch (p.Type)
                    {
                        case AnimatorControllerParameterType.Float:
                            targetAnimator.SetFloat(p.NameHash, p.FloatValue);
                            break;
                        case AnimatorControllerParameterType.Int:
                            targetAnimator.SetInteger(p.NameHash, p.IntValue);
                            break;
                        case AnimatorControllerParameterType.Bool:
                            targetAnimator.SetBool(p.NameHash, p.BoolValue);
                            break;
                        case AnimatorControllerParameterType.Trigger:
                            // ResetTrigger clears a trigger that was not pending when captured, so
                            // it cannot fire after the restore.
                            if (p.BoolValue)
                                targetAnimator.SetTrigger(p.NameHash);
                            else
                                targetAnimator.ResetTrigger(p.NameHash);
                            break;
                    }
                }
            }

            // 2) Восстановление основной анимации и, при необходимости, перехода
            int layerCount = Mathf.Min(_layers.Length, targetAnimator.layerCount);
            for (int i = 0; i < layerCount; i++)
            {
                var lay = _layers[i];

                targetAnimator.SetLayerWeight(i, lay.LayerWeight);

                // Воспроизводим текущее состояние (Play + Update 0)
                targetAnimator.Play(lay.FullPathHash, i, lay.NormalizedTime);

                // Мгновенно обновляем состояние без времени, чтобы transitions/overrides применились к состоянию.
                targetAnimator.Update(0f);

                // Если в снапшоте был активный переход — попытаемся воспроизвести его как CrossFade
                if (lay.IsInTransition && lay.NextFullPathHash != 0)
                {
                    // The stored seconds are converted to a fraction of the state just played,
                    // e.g. 0.3 s / 2 s = 0.15. This reads the state reported after Play and
                    // Update(0), so those must come first.
                    float duration = Mathf.Max(0f, lay.RemainingTransitionDuration) / targetAnimator.GetCurrentAnimatorStateInfo(i).length;
                    // Используем CrossFade, чтобы перевести аниматор в то состояние перехода.
                    targetAnimator.CrossFade(lay.NextFullPathHash, duration, i, lay.NextNormalizedTime);
                }
            }

            // финальное обновление анимаций
            targetAnimator.Update(0f);

            // 3) Возвращаем трансформ (позиция/вращение)
            Transform t = targetAnimator.transform;
            // The transform is written after the final Update so that nothing animated during the
            // restore stays on it.
            t.localPosition = _localPosition;
            t.localRotation = _localRotation;

            // Возвращаем root motion в исходное состояние
            targetAnimator.applyRootMotion = previousApplyRootMotion;
        }
    }
}
