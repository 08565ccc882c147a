/*
 * Extension methods that reach past the IDependencyContainer abstraction to the underlying Unity
 * container. They work only when the container is a SnagitDependencyContainerAdapter; for any
 * other container, or null, they return null without registering anything.
 */
using System;
using ObsaDex.DependencyInjection;
using Unity;
using Unity.Lifetime;
using Unity.Registration;
using Unity.Resolution;
using Unity.Injection;

namespace SnagitCommonDotNet.Utilities
{
    public static class DependencyContainerExtensions
    {
        public static UnityContainer UnityContainer(this IDependencyContainer container)
        {
            // A null or foreign container gives null through the as cast.
            return (container as SnagitDependencyContainerAdapter)?.UnityContainer;
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IDependencyContainer container, ITypeLifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return container is SnagitDependencyContainerAdapter adapter ? adapter.UnityContainer.RegisterType<TFrom, TTo>(lifetimeManager, injectionMembers) : null;
        }

        public static IUnityContainer RegisterType<T>(this IDependencyContainer container, ITypeLifetimeManager lifetimeManager = null, params InjectionMember[] injectionMembers)
        {
            // Defaults to transient, so each resolve builds a new instance; the default is applied
            // even when the container is not an adapter.
            lifetimeManager = lifetimeManager ?? new TransientLifetimeManager();

            return (container as SnagitDependencyContainerAdapter)?.UnityContainer.RegisterType<T>(lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType(this IDependencyContainer container, Type from, Type to, ITypeLifetimeManager lifetimeManager = null, params InjectionMember[] injectionMembers)
        {
            // Here a null lifetime manager is passed to Unity unchanged, unlike in the generic
            // overload above.
            return (container as SnagitDependencyContainerAdapter)?.UnityContainer.RegisterType(from, to, lifetimeManager, injectionMembers);
        }
    }
}
