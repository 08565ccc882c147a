using System;
using System.Collections.Generic;

namespace ObsaDex.DependencyInjection
{
    /// <summary>
    /// The application's container, set by the host at start.
    /// </summary>
    public static class Dependency
    {
        public static IDependencyContainer DependencyContainer { get; set; }
    }

    /// <summary>
    /// An injection member (constructor or property injection) in a container-neutral form.
    /// </summary>
    public abstract class UnityInjectionMemberAdapter
    {
    }

    /// <summary>
    /// A lifetime in a container-neutral form.
    /// </summary>
    public abstract class UnityLifetimeManagerAdapter
    {
    }

    public interface IDependencyContainer : IDisposable
    {
        void RegisterInstance<T>(T instance);
        void RegisterInstance<T>(T instance, string name);
        void RegisterType<TFrom, TTo>(params UnityInjectionMemberAdapter[] injectionMembers) where TTo : TFrom;
        void RegisterType<TFrom, TTo>(string name, params UnityInjectionMemberAdapter[] injectionMembers) where TTo : TFrom;
        void RegisterType<TFrom, TTo>(UnityLifetimeManagerAdapter lifetimeManager, params UnityInjectionMemberAdapter[] injectionMembers) where TTo : TFrom;
        void RegisterType<TFrom, TTo>(string name, UnityLifetimeManagerAdapter lifetimeManager, params UnityInjectionMemberAdapter[] injectionMembers) where TTo : TFrom;
        T Resolve<T>();
        T Resolve<T>(string name);
        object Resolve(Type t);
        object Resolve(Type t, string name);
        IEnumerable<object> ResolveAll(Type t);
    }
}
