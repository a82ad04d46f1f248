/*
 * A Unity ObjectPool of instances cloned from a prefab: it activates objects on Get, deactivates
 * them on Release, and destroys them when they are dropped.
 */
using UnityEngine;
using UnityEngine.Pool;

namespace Code.Infrastructure.Utils
{
    
    public class UltraGenericPool<T> where T : Component
    {
        public T Prefab;

        // Настройки пула
        public int DefaultCapacity = 20;
        public int MaxSize = 100;
        public bool CollectionCheck = true;

        private IObjectPool<T> _pool;

        /// <summary>
        /// The pool copies CollectionCheck, DefaultCapacity and MaxSize here. Setting those fields
        /// later, even in an object initializer, does not change the pool. Prefab is read only when
        /// a new instance is created, so it can be set after construction and before the first Get.
        /// </summary>
        public UltraGenericPool()
        {
            // Пул создаётся сразу (никакого Init)
            _pool = new ObjectPool<T>(
                CreateInstance,
                OnGetFromPool,
                OnReleaseToPool,
                OnDestroyPooledObject,
                CollectionCheck,
                DefaultCapacity,
                MaxSize
            );
        }

        private T CreateInstance()
        {
            T instance = Object.Instantiate(Prefab);
            
            return instance;
        }

        private void OnGetFromPool(T instance)
        {
            instance.gameObject.SetActive(true);
        }

        private void OnReleaseToPool(T instance)
        {
            instance.gameObject.SetActive(false);
        }

        private void OnDestroyPooledObject(T instance)
        {
            // The instance may already have been destroyed by Unity, for example on scene unload,
            // so the destroyed-object check avoids destroying it twice.
            if (instance != null)
            {
                Object.Destroy(instance.gameObject);
            }
        }

        // Главные методы
        public T Get() => _pool.Get();
        public void Release(T element) => _pool.Release(element);
        public void Clear() => _pool.Clear();
    }

}
