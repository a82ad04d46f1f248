// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject and the serialization attributes): Unity is the host and is not on these machines.
// Objects live in scenes, wake in Unity's order and are cloned by Instantiate with their inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public readonly struct EntityId : IEquatable<EntityId>
    {
        private readonly int _value;
        public EntityId(int value) { _value = value; }
        public bool Equals(EntityId other) => _value == other._value;
        public override bool Equals(object obj) => obj is EntityId other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    [Flags]
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        private static int _lastId;
        private EntityId _id = new EntityId(++_lastId);
        internal bool Destroyed;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public EntityId GetEntityId() => _id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null), bNull = ReferenceEquals(b, null);
            if (aNull || bNull) return (aNull || a.Destroyed) && (bNull || b.Destroyed);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.Destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && Destroyed;
        public override int GetHashCode() => _id.GetHashCode();
        public override string ToString() => $"{name} ({GetType().Name})";

        internal Object CloneObject()
        {
            var clone = (Object)MemberwiseClone();
            clone._id = new EntityId(++_lastId);
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // In this stub, a ScriptableObject copy keeps its name and shares reference-type
            // fields such as lists with the original. Unity's Instantiate names the copy with
            // "(Clone)" and copies its serialized data.
            if (original is ScriptableObject)
                return (T)original.CloneObject();
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = GameObject.CloneHierarchy(source, parent, map);
            clone.name = source.name + "(Clone)";
            foreach (var copy in map.Values.OfType<Component>())
                Remap(copy, map);
            clone.Wake();
            return (T)map[original];
        }

        private static void Remap(object copy, Dictionary<Object, Object> map)
        {
            for (Type type = copy.GetType(); type != typeof(Component) && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                     BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, RemapValue(field.GetValue(copy), map));
        }

        private static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < newArray.Length; i++)
                        newArray.SetValue(RemapValue(newArray.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(RemapValue(item, map));
                    return newList;
                case not null and not Delegate when value.GetType() is { IsSerializable: true, IsPrimitive: false, IsEnum: false } && value is not string:
                    var copy = typeof(object).GetMethod(nameof(MemberwiseClone), BindingFlags.Instance | BindingFlags.NonPublic)!
                        .Invoke(value, null);
                    Remap(copy, map);
                    return copy;
                default:
                    return value;
            }
        }

        /// <summary>
        /// In this stub, an object that is neither GameObject nor Component is flagged destroyed at
        /// once and compares equal to null right after the call. Unity delays Object.Destroy until
        /// after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Component component) component.gameObject.DestroyComponent(component);
            else obj.Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        public static T[] FindObjectsByType<T>() where T : Object =>
            GameObject.All.Where(go => go.activeInHierarchy && go.scene.isLoaded)
                .SelectMany(go => go.Components.OfType<T>()).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.Awoken && gameObject.activeInHierarchy)
                    mb.Call(value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new();
        internal bool Awoken, Started;

        internal void Call(string method)
        {
            var key = (GetType(), method);
            if (!Methods.TryGetValue(key, out var info))
            {
                for (Type type = GetType(); info == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public |
                                                  BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                Methods[key] = info;
            }

            if (info == null) return;
            try
            {
                info.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// In this stub, both bounds are dropped; Unity's RangeAttribute keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        /// <summary>
        /// In this stub, the load type is discarded; Unity's attribute exposes it through its
        /// loadType property.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { }
    }
}
