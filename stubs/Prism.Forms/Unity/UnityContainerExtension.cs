// Stand-in for Prism.Unity.Forms (not served here): IContainerRegistry/IContainerProvider on the real Unity container.
using System;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
        }

        public IUnityContainer Instance { get; }

        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterType(from, to, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name);
            return this;
        }

        public bool IsRegistered(Type type) => Instance.IsRegistered(type);
    }

    public static class PrismIocExtensions
    {
        public static IUnityContainer GetContainer(this IContainerProvider containerProvider)
            => ((UnityContainerExtension)containerProvider).Instance;

        public static IUnityContainer GetContainer(this IContainerRegistry containerRegistry)
            => ((UnityContainerExtension)containerRegistry).Instance;
    }
}
