// Stand-in for Unity's object pool (UnityEngine.Pool): a stack of inactive elements, reused last released first, bounded by maxSize.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    /// <summary>
    /// Unity's IObjectPool&lt;T&gt; also declares CountInactive and a Get overload that hands out a
    /// PooledObject&lt;T&gt;, and Unity's ObjectPool adds CountActive, CountInactive and Dispose;
    /// this stub has only Get, Release, Clear and CountAll.
    /// </summary>
    public interface IObjectPool<T> where T : class
    {
        T Get();
        void Release(T element);
        void Clear();
    }

    public class ObjectPool<T> : IObjectPool<T> where T : class
    {
        private readonly List<T> _inactive;
        private readonly Func<T> _createFunc;
        private readonly Action<T> _actionOnGet, _actionOnRelease, _actionOnDestroy;
        private readonly bool _collectionCheck;
        private readonly int _maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (createFunc == null) throw new ArgumentNullException(nameof(createFunc));
            if (maxSize <= 0) throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            _inactive = new List<T>(defaultCapacity);
            _createFunc = createFunc;
            _actionOnGet = actionOnGet;
            _actionOnRelease = actionOnRelease;
            _actionOnDestroy = actionOnDestroy;
            _collectionCheck = collectionCheck;
            _maxSize = maxSize;
        }

        public int CountAll { get; private set; }

        public T Get()
        {
            T element;
            if (_inactive.Count == 0)
            {
                element = _createFunc();
                CountAll++;
            }
            else
            {
                element = _inactive[^1];
                _inactive.RemoveAt(_inactive.Count - 1);
            }

            _actionOnGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            if (_collectionCheck && _inactive.Count > 0)
                foreach (var inactive in _inactive)
                    if (ReferenceEquals(inactive, element))
                        throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            _actionOnRelease?.Invoke(element);
            if (_inactive.Count < _maxSize)
                _inactive.Add(element);
            else
            {
                CountAll--;
                _actionOnDestroy?.Invoke(element);
            }
        }

        public void Clear()
        {
            if (_actionOnDestroy != null)
                foreach (var element in _inactive)
                    _actionOnDestroy(element);
            _inactive.Clear();
            CountAll = 0;
        }
    }
}
