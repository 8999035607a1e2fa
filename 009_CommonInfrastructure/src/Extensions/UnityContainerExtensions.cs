using Unity;

namespace Common.Infrastructure.Extensions
{
    public static class UnityContainerExtensions
    {
        /// <summary>
        /// One instance of TTo, given for both interfaces.
        /// </summary>
        public static IUnityContainer RegisterSingletons<TFrom1, TFrom2, TTo>(this IUnityContainer container)
            where TTo : TFrom1, TFrom2
        {
            return container.RegisterSingleton<TTo>()
                .RegisterFactory<TFrom1>(c => c.Resolve<TTo>())
                .RegisterFactory<TFrom2>(c => c.Resolve<TTo>());
        }

        /// <summary>
        /// The given object, given for T on every resolve.
        /// </summary>
        public static IUnityContainer RegisterObject<T>(this IUnityContainer container, T instance)
        {
            return container.RegisterInstance(instance);
        }
    }
}
