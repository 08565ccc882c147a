/*
 * Adapts a Unity container to the IDependencyContainer interface by forwarding registration and
 * resolution calls to it. The container is exposed publicly so the extension methods can use Unity
 * features directly. The adapter either creates a new container or wraps a given one, and
 * disposing the adapter disposes that container in both cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObsaDex.DependencyInjection;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace SnagitCommonDotNet.Utilities
{
    public class SnagitDependencyContainerAdapter : IDependencyContainer
    {
        public UnityContainer UnityContainer { get; private set; }

        public SnagitDependencyContainerAdapter()
        {
            UnityContainer = new UnityContainer();
        }

        // Finalizer
        ~SnagitDependencyContainerAdapter()
        {
            Dispose(false);
        }

        /// <summary>
        /// The supplied container may be shared with other code, yet Dispose here still disposes
        /// it.
        /// </summary>
        public SnagitDependencyContainerAdapter(UnityContainer container)
        {
            UnityContainer = container;
        }

        public void RegisterInstance<T>(T instance) 
        {
            // Registers for the static type T, not for the instance's runtime type.
            UnityContainer.RegisterInstance(instance);
        }

        public void RegisterInstance<T>(T instance, string name) 
        {
            UnityContainer.RegisterInstance(typeof(T), name, instance);
        }

        public void RegisterType<TFrom, TTo>(string name, params UnityInjectionMemberAdapter[] injectionMembers) where TTo : TFrom
        {
            // Only an empty array is accepted: null or any injection member throws
            // NotImplementedException, so the supported call passes no extra arguments.
            if (injectionMembers == null || injectionMembers.Any())
            {
                throw new NotImplementedException();
            }

            // A named registration, resolved through Resolve<T>(name) or Resolve(Type, name).
            UnityContainer.RegisterType<TFrom, TTo>(name);
        }

        public void RegisterType<TFrom, TTo>(params UnityInjectionMemberAdapter[] injectionMembers) where TTo : TFrom
        {
            if (injectionMembers == null || injectionMembers.Any())
            {
                throw new NotImplementedException();
            }

            UnityContainer.RegisterType<TFrom, TTo>();
        }

        public void RegisterType<TFrom, TTo>(UnityLifetimeManagerAdapter lifetimeManager, params UnityInjectionMemberAdapter[] injectionMembers) where TTo : TFrom
        {
            throw new NotImplementedException();
        }

        public void RegisterType<TFrom, TTo>(string name, UnityLifetimeManagerAdapter lifetimeManager, params UnityInjectionMemberAdapter[] injectionMembers) where TTo : TFrom
        {
            throw new NotImplementedException();
        }
        
        public T Resolve<T>()
        {
            return UnityContainer.Resolve<T>();
        }

        public object Resolve(Type t)
        {
            return UnityContainer.Resolve(t);
        }

        public T Resolve<T>(string name) 
        {
            return UnityContainer.Resolve<T>(name);
        }

        public object Resolve(Type t, string name)
        {
            return ((IUnityContainer)UnityContainer).Resolve(t, name);
        }

        public IEnumerable<object> ResolveAll(Type t)
        {
            return UnityContainer.ResolveAll(t);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path releases the container; the finalizer passes false
            // and leaves it alone.
            if (disposing)
            {
                UnityContainer?.Dispose();
            }
        }
    }
}
