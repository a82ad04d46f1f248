// Stand-in for the Reflex DI container (Reflex.Core, .Enums, .Injectors, .Attributes): only the members the game calls, written from its calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Reflex.Core;
using UnityEngine;

namespace Reflex.Enums
{
    public enum Lifetime
    {
        Singleton,
        Transient
    }

    public enum Resolution
    {
        Lazy,
        Eager
    }
}

namespace Reflex.Attributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InjectAttribute : Attribute
    {
    }
}

namespace Reflex.Core
{
    using Reflex.Enums;
    using Reflex.Injectors;

    internal sealed class Binding
    {
        public Type Concrete;
        public Lifetime Lifetime;
        public Resolution Resolution;
        public object Instance;
        public bool HasInstance;
        public Container Owner;

        public object Get(Container resolver)
        {
            if (HasInstance)
            {
                return Instance;
            }
            if (Lifetime == Lifetime.Transient)
            {
                return resolver.Construct(Concrete);
            }
            Instance = Owner.Construct(Concrete);
            HasInstance = true;
            return Instance;
        }
    }

    public sealed class ContainerBuilder
    {
        private readonly List<KeyValuePair<Type[], Binding>> _registrations = new List<KeyValuePair<Type[], Binding>>();
        private Container _parent;

        public ContainerBuilder SetParent(Container parent)
        {
            _parent = parent;
            return this;
        }

        public ContainerBuilder RegisterValue(object value)
        {
            return RegisterValue(value, new[] { value.GetType() });
        }

        public ContainerBuilder RegisterValue(object value, Type[] contracts)
        {
            _registrations.Add(new KeyValuePair<Type[], Binding>(contracts, new Binding { Concrete = value.GetType(), Lifetime = Lifetime.Singleton, Instance = value, HasInstance = true }));
            return this;
        }

        public ContainerBuilder RegisterType(Type concrete, Lifetime lifetime, Resolution resolution)
        {
            return RegisterType(concrete, new[] { concrete }, lifetime, resolution);
        }

        public ContainerBuilder RegisterType(Type concrete, Type[] contracts, Lifetime lifetime, Resolution resolution)
        {
            _registrations.Add(new KeyValuePair<Type[], Binding>(contracts, new Binding { Concrete = concrete, Lifetime = lifetime, Resolution = resolution }));
            return this;
        }

        public Container Build()
        {
            var container = new Container(_parent);
            foreach (var registration in _registrations)
            {
                registration.Value.Owner = container;
                container.Add(registration.Key, registration.Value);
            }
            foreach (var registration in _registrations)
            {
                var binding = registration.Value;
                if (!binding.HasInstance && binding.Lifetime == Lifetime.Singleton && binding.Resolution == Resolution.Eager)
                {
                    binding.Get(container);
                }
            }
            return container;
        }
    }

    public sealed class Container : IDisposable
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        internal Container(Container parent)
        {
            Parent = parent;
        }

        public static Container RootContainer { get; set; }

        public Container Parent { get; }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type contract)
        {
            for (var container = this; container != null; container = container.Parent)
            {
                if (container._bindings.TryGetValue(contract, out var list))
                {
                    return list[list.Count - 1].Get(this);
                }
            }
            throw new InvalidOperationException($"Cannot resolve unknown type '{contract.FullName}'.");
        }

        public void Dispose()
        {
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            for (var i = _disposables.Count - 1; i >= 0; i--)
            {
                if (seen.Add(_disposables[i]))
                {
                    _disposables[i].Dispose();
                }
            }
            _disposables.Clear();
        }

        internal void Add(Type[] contracts, Binding binding)
        {
            foreach (var contract in contracts)
            {
                if (!_bindings.TryGetValue(contract, out var list))
                {
                    _bindings[contract] = list = new List<Binding>();
                }
                list.Add(binding);
            }
            if (binding.HasInstance && binding.Instance is IDisposable disposable)
            {
                _disposables.Add(disposable);
            }
        }

        internal object ResolveParameter(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                var element = type.GetGenericArguments()[0];
                var chain = new List<Container>();
                for (var container = this; container != null; container = container.Parent)
                {
                    chain.Insert(0, container);
                }
                var items = new List<object>();
                foreach (var container in chain)
                {
                    if (container._bindings.TryGetValue(element, out var list))
                    {
                        items.AddRange(list.Select(b => b.Get(this)));
                    }
                }
                var array = Array.CreateInstance(element, items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            return Resolve(type);
        }

        internal object Construct(Type concrete)
        {
            var constructor = concrete.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            var instance = constructor == null
                ? Activator.CreateInstance(concrete)
                : constructor.Invoke(constructor.GetParameters().Select(p => ResolveParameter(p.ParameterType)).ToArray());
            AttributeInjector.Inject(instance, this);
            if (instance is IDisposable disposable)
            {
                _disposables.Add(disposable);
            }
            return instance;
        }
    }
}

namespace Reflex.Injectors
{
    using Reflex.Attributes;

    public static class AttributeInjector
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void Inject(object obj, Container container)
        {
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(Flags).Where(f => f.IsDefined(typeof(InjectAttribute), true)))
                {
                    field.SetValue(obj, container.Resolve(field.FieldType));
                }
                foreach (var property in type.GetProperties(Flags).Where(p => p.IsDefined(typeof(InjectAttribute), true)))
                {
                    property.SetValue(obj, container.Resolve(property.PropertyType));
                }
                foreach (var method in type.GetMethods(Flags).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                {
                    method.Invoke(obj, method.GetParameters().Select(p => container.ResolveParameter(p.ParameterType)).ToArray());
                }
            }
        }
    }

    public static class GameObjectInjector
    {
        public static void InjectRecursiveMany(List<GameObject> gameObjects, Container container)
        {
            foreach (var gameObject in gameObjects)
            {
                foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    AttributeInjector.Inject(behaviour, container);
                }
            }
        }
    }
}
