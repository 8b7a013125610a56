// Part of the MvvmCross replacement written for this tree: the IoC container (Mvx.IoCProvider) with
// constructor injection, singletons and the naming-convention registration that Core/App.cs uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IoC.IMvxIoCProvider IoCProvider { get; set; } = new IoC.MvxIoCContainer();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void ConstructAndRegisterSingleton(Type type);
        object IoCConstruct(Type type);
    }

    public class MvxIoCContainer : IMvxIoCProvider
    {
        readonly Dictionary<Type, Func<object>> resolvers = new Dictionary<Type, Func<object>>();

        void Register(Type type, Func<object> resolver)
        {
            lock (resolvers)
                resolvers[type] = resolver;
        }

        /// <summary>Builds on first use and keeps the instance; a failed build is tried again on the next resolve.</summary>
        static Func<object> Once(Func<object> make)
        {
            object instance = null;
            var gate = new object();
            return () =>
            {
                lock (gate)
                    return instance ??= make();
            };
        }

        internal void RegisterLazy(IEnumerable<Type> types, Type implementation)
        {
            var once = Once(() => IoCConstruct(implementation));
            foreach (var type in types)
                Register(type, once);
        }

        bool CanResolve(Type type)
        {
            lock (resolvers)
                return resolvers.ContainsKey(type);
        }

        /// <summary>
        /// An unregistered type throws InvalidOperationException here, where MvvmCross throws its
        /// own MvxIoCResolveException, so a catch written for that type does not see this failure.
        /// </summary>
        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (resolvers)
                if (!resolvers.TryGetValue(type, out resolver))
                    throw new InvalidOperationException("MvxIoC: nothing is registered for " + type.FullName);
            return resolver();
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public bool TryResolve<T>(out T resolved) where T : class
        {
            resolved = CanResolve(typeof(T)) ? Resolve<T>() : null;
            return resolved != null;
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => Register(typeof(TInterface), () => instance);

        public void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), Once(constructor));

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterLazy(new[] { typeof(TInterface) }, typeof(TType));

        public void ConstructAndRegisterSingleton(Type type)
        {
            var instance = IoCConstruct(type);
            Register(type, () => instance);
        }

        /// <summary>Uses the public constructor with the most parameters that the container (or their defaults) can satisfy.</summary>
        public object IoCConstruct(Type type)
        {
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                if (parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                    return ctor.Invoke(BindingFlags.DoNotWrapExceptions, null,
                        parameters.Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray(), null);
            }
            var missing = type.GetConstructors().SelectMany(c => c.GetParameters()).Where(p => !CanResolve(p.ParameterType) && !p.HasDefaultValue);
            throw new InvalidOperationException("MvxIoC: no constructor of " + type.FullName + " can be satisfied; not registered: "
                + string.Join(", ", missing.Select(p => p.ParameterType.Name).Distinct()));
        }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<(Type[] Services, Type Implementation)> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => (t.GetInterfaces(), t));

        /// <summary>One lazily built instance per type, shared by all its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<(Type[] Services, Type Implementation)> pairs)
        {
            foreach (var pair in pairs)
                ((MvxIoCContainer)Mvx.IoCProvider).RegisterLazy(pair.Services, pair.Implementation);
        }
    }
}
