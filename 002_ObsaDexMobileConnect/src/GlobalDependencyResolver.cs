using System;
using System.Collections.Concurrent;

namespace ObsaDex.MobileConnect
{
    /// <summary>
    /// Process-wide registry that lets attributes such as RequestLogFilter, which Web API creates
    /// without arguments, reach the server's services.
    /// </summary>
    public class GlobalDependencyResolver
    {
        public static GlobalDependencyResolver Instance { get; } = new GlobalDependencyResolver();

        private readonly ConcurrentDictionary<Type, object> _instances = new ConcurrentDictionary<Type, object>();

        public void Register<T>(T instance)
        {
            _instances[typeof(T)] = instance;
        }

        public T Resolve<T>()
        {
            if (!_instances.TryGetValue(typeof(T), out var instance))
            {
                throw new InvalidOperationException($"No {typeof(T).Name} is registered.");
            }
            return (T)instance;
        }
    }
}
