// Stand-in for the SimpleServiceProvider container, which no package registry serves.
// It holds only the members that the project calls: registrations by type, instance or factory,
// one instance per provider, constructor injection, and Get throwing for what is not registered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SimpleServiceProvider
{
    public class ServiceProvider
    {
        private readonly Dictionary<Type, Func<ServiceProvider, object>> factories = new();
        private readonly Dictionary<Type, object> instances = new();
        private readonly HashSet<Type> resolving = new();

        public void Add<TService, TImpl>() where TImpl : TService => Register(typeof(TService), provider => provider.Create(typeof(TImpl)));

        public void Add<T>() => Register(typeof(T), provider => provider.Create(typeof(T)));

        public void Add<T>(T instance) => Register(typeof(T), _ => instance!);

        public void Add<T>(Func<ServiceProvider, T> factory) => Register(typeof(T), provider => factory(provider)!);

        public T Get<T>() => (T)Get(typeof(T));

        private void Register(Type service, Func<ServiceProvider, object> factory)
        {
            // The last registration wins, and an instance made before it is dropped.
            factories[service] = factory;
            instances.Remove(service);
        }

        private object Get(Type service)
        {
            if (instances.TryGetValue(service, out var instance))
                return instance;
            if (!factories.TryGetValue(service, out var factory))
                throw new InvalidOperationException($"No service is registered for {service.FullName}.");
            if (!resolving.Add(service))
                throw new InvalidOperationException($"The service {service.FullName} depends on itself.");
            try
            {
                instance = factory(this);
            }
            finally
            {
                resolving.Remove(service);
            }
            instances[service] = instance;
            return instance;
        }

        private object Create(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(c => !c.IsPrivate)
                .OrderByDescending(c => c.GetParameters().Length);
            Exception? failure = null;
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                if (!parameters.All(p => factories.ContainsKey(p.ParameterType) || p.HasDefaultValue))
                    continue;
                try
                {
                    var arguments = parameters
                        .Select(p => factories.ContainsKey(p.ParameterType) ? Get(p.ParameterType) : p.DefaultValue)
                        .ToArray();
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException ex)
                {
                    failure = ex.InnerException;
                    break;
                }
            }
            throw new InvalidOperationException($"Cannot create {type.FullName}: {failure?.Message ?? "no constructor whose parameters are all registered"}.", failure);
        }
    }
}
