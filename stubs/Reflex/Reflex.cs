// Stand-in for the Reflex DI container (Reflex.Core, .Enums, .Injectors, .Attributes): only the members the game calls, written from its calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Reflex.Core;
using UnityEngine;

namespace Reflex.Enums
{
    /// <summary>
    /// Only Singleton exists here; real Reflex also has Transient and Scoped lifetimes.
    /// </summary>
    public enum Lifetime
    {
        Singleton
    }

    public enum Resolution
    {
        Lazy,
        Eager
    }
}

namespace Reflex.Attributes
{
    /// <summary>
    /// Only methods can carry [Inject] here; real Reflex also injects fields and properties marked
    /// with it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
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
        public Resolution Resolution;
        public object Instance;
        public Container Owner;

        public object Get() => Instance ??= Owner.Construct(Concrete);
    }

    public sealed class ContainerBuilder
    {
        private readonly List<(Type[] Contracts, Binding Binding)> _registrations = new();
        private Container _parent;

        public ContainerBuilder SetParent(Container parent)
        {
            _parent = parent;
            return this;
        }

        public ContainerBuilder RegisterValue(object value) => RegisterValue(value, new[] { value.GetType() });

        public ContainerBuilder RegisterValue(object value, Type[] contracts) =>
            Register(contracts, new Binding { Concrete = value.GetType(), Instance = value });

        public ContainerBuilder RegisterType(Type concrete, Lifetime lifetime, Resolution resolution) =>
            RegisterType(concrete, new[] { concrete }, lifetime, resolution);

        public ContainerBuilder RegisterType(Type concrete, Type[] contracts, Lifetime lifetime, Resolution resolution) =>
            Register(contracts, new Binding { Concrete = concrete, Resolution = resolution });

        private ContainerBuilder Register(Type[] contracts, Binding binding)
        {
            _registrations.Add((contracts, binding));
            return this;
        }

        public Container Build()
        {
            var container = new Container(_parent);
            foreach (var (contracts, binding) in _registrations)
            {
                binding.Owner = container;
                container.Add(contracts, binding);
            }
            foreach (var (_, binding) in _registrations)
            {
                if (binding.Resolution == Resolution.Eager)
                {
                    binding.Get();
                }
            }
            return container;
        }
    }

    public sealed class Container : IDisposable
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new();
        private readonly List<IDisposable> _disposables = new();

        internal Container(Container parent) => Parent = parent;

        public static Container RootContainer { get; set; }

        public Container Parent { get; }

        public T Resolve<T>() => (T)ResolveParameter(typeof(T));

        public object Resolve(Type contract) =>
            _bindings.TryGetValue(contract, out var list)
                ? list[^1].Get()
                : Parent?.Resolve(contract) ?? throw new InvalidOperationException($"Cannot resolve unknown type '{contract.FullName}'.");

        public void Dispose()
        {
            foreach (var disposable in Enumerable.Reverse(_disposables).Distinct<IDisposable>(ReferenceEqualityComparer.Instance))
            {
                disposable.Dispose();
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
            if (binding.Instance is IDisposable disposable)
            {
                _disposables.Add(disposable);
            }
        }

        internal object ResolveParameter(Type type)
        {
            if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(IEnumerable<>))
            {
                return Resolve(type);
            }
            var element = type.GetGenericArguments()[0];
            var items = ResolveAll(element).ToArray();
            var array = Array.CreateInstance(element, items.Length);
            Array.Copy(items, array, items.Length);
            return array;
        }

        private IEnumerable<object> ResolveAll(Type element) =>
            (Parent?.ResolveAll(element) ?? []).Concat(_bindings.TryGetValue(element, out var list) ? list.Select(binding => binding.Get()) : []);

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
            foreach (var behaviour in gameObjects.SelectMany(gameObject => gameObject.GetComponentsInChildren<MonoBehaviour>(true)))
            {
                AttributeInjector.Inject(behaviour, container);
            }
        }
    }
}
