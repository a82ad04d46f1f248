// Stand-in for Cysharp's ObservableCollections with its R3 extension (ObservableDictionary, ObserveDictionaryAdd): only the members the game calls, written from its calls.
using System;
using System.Collections.Generic;
using ObservableCollections;

namespace ObservableCollections
{
    public class ObservableDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        internal event Action<TKey, TValue> Added;

        public TValue this[TKey key]
        {
            get => _dictionary[key];
            set
            {
                var isNew = !_dictionary.ContainsKey(key);
                _dictionary[key] = value;
                // Only a new key raises Added; overwriting a key or calling Remove notifies nobody
                // here, while the real dictionary reports replace and remove changes.
                if (isNew)
                {
                    Added?.Invoke(key, value);
                }
            }
        }

        public bool Remove(TKey key)
        {
            return _dictionary.Remove(key);
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }
    }
}

namespace R3
{
    public readonly struct DictionaryAddEvent<TKey, TValue>
    {
        public DictionaryAddEvent(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; }
    }

    public static class ObservableCollectionR3Extensions
    {
        public static Observable<DictionaryAddEvent<TKey, TValue>> ObserveDictionaryAdd<TKey, TValue>(this ObservableDictionary<TKey, TValue> source)
        {
            return Observable.Create<DictionaryAddEvent<TKey, TValue>>(observer =>
            {
                Action<TKey, TValue> handler = (key, value) => observer.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                source.Added += handler;
                return Disposable.Create(() => source.Added -= handler);
            });
        }
    }
}
