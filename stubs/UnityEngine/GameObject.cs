// Stand-in for Unity's GameObject and Transform: hierarchy, activation with Unity's Awake/OnEnable/OnDisable/OnDestroy
// order, components and world/local poses. Unity is the host and is not on these machines.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new();
        internal List<Component> Components = new();
        private bool _activeSelf = true;
        private Scene _scene;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            _scene = SceneManager.SceneForNewObjects;
            if (!_scene.IsPrefabScene) All.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)Components[0];
        public int layer { get; set; }
        public Scene scene => transform.parent != null ? transform.parent.gameObject.scene : _scene;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !Destroyed && !_scene.IsPrefabScene &&
                                         (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(new T());

        internal Component AddComponent(Component component)
        {
            component.gameObject = this;
            component.name = name;
            Components.Add(component);
            if (component is MonoBehaviour mb && activeInHierarchy && !SceneManager.Building)
                WakeBehaviour(mb);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Hierarchy().Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.Components.OfType<T>()).ToArray();

        /// <summary>
        /// In this stub, inactive GameObjects are searched too. Unity's GetComponentInParent skips
        /// them unless asked to include inactive ones.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var component = t.gameObject.GetComponent<T>();
                if (component != null) return component;
            }

            return default;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            if (!value) ForEachBehaviour(mb => mb.Awoken && mb.enabled, mb => mb.Call("OnDisable"));
            _activeSelf = value;
            if (!wasActive && activeInHierarchy) Wake();
        }

        internal IEnumerable<GameObject> Hierarchy() =>
            new[] { this }.Concat(transform.Children.SelectMany(child => child.gameObject.Hierarchy()));

        private void ForEachBehaviour(Func<MonoBehaviour, bool> filter, Action<MonoBehaviour> action)
        {
            foreach (var mb in Hierarchy().Where(go => go.activeInHierarchy).ToList()
                         .SelectMany(go => go.Components.OfType<MonoBehaviour>()).Where(filter).ToList())
                action(mb);
        }

        internal void Wake() => ForEachBehaviour(mb => !mb.Awoken || mb.enabled, WakeBehaviour);

        private static void WakeBehaviour(MonoBehaviour mb)
        {
            if (!mb.Awoken)
            {
                mb.Awoken = true;
                mb.Call("Awake");
            }

            if (mb.enabled && mb.gameObject.activeInHierarchy) mb.Call("OnEnable");
        }

        internal void MoveToScene(Scene target)
        {
            _scene = target;
            if (!All.Contains(this)) All.AddRange(Hierarchy());
        }

        internal static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = (GameObject)source.CloneObject();
            clone.Components = new List<Component>();
            clone._scene = SceneManager.SceneForNewObjects;
            map[source] = clone;
            All.Add(clone);
            foreach (var component in source.Components)
            {
                var copy = (Component)component.CloneObject();
                copy.gameObject = clone;
                if (copy is MonoBehaviour mb) mb.Awoken = mb.Started = false;
                if (copy is Transform t) t.ResetHierarchy(parent);
                clone.Components.Add(copy);
                map[component] = copy;
            }

            foreach (var child in source.transform.Children.ToList())
                CloneHierarchy(child.gameObject, clone.transform, map);
            return clone;
        }

        internal void DestroyHierarchy()
        {
            if (activeInHierarchy) ForEachBehaviour(mb => mb.Awoken && mb.enabled, mb => mb.Call("OnDisable"));
            foreach (var go in Hierarchy().ToList())
            {
                foreach (var mb in go.Components.OfType<MonoBehaviour>().Where(mb => mb.Awoken))
                    mb.Call("OnDestroy");
                go.Destroyed = true;
                foreach (var component in go.Components) component.Destroyed = true;
                All.Remove(go);
            }

            transform.SetParent(null, false);
        }

        internal void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour mb && mb.Awoken)
            {
                if (mb.enabled && activeInHierarchy) mb.Call("OnDisable");
                mb.Call("OnDestroy");
            }

            component.Destroyed = true;
            Components.Remove(component);
        }
    }

    public class Transform : Component
    {
        internal List<Transform> Children = new();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Transform root => _parent == null ? this : _parent.root;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            _parent?.Children.Remove(this);
            _parent = newParent;
            newParent?.Children.Add(this);
            // Only world position and rotation are kept here. Unity's SetParent with
            // worldPositionStays also adjusts localScale so the world scale stays the same.
            if (!worldPositionStays) return;
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void ResetHierarchy(Transform newParent)
        {
            Children = new List<Transform>();
            _parent = newParent;
            newParent?.Children.Add(this);
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }
}
