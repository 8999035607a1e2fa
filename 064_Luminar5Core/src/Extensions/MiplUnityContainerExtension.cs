using Common.ImageProcessing.Factories;
using MiplWrapper;
using Unity;

namespace Luminar5.Core.Extensions
{
    /// <summary>
    /// Container registration of the image engine's classes, which the program's start registers
    /// before the modules' types.
    /// </summary>
    public static class MiplUnityContainerExtension
    {
        public static IUnityContainer RegisterMipl(this IUnityContainer container)
        {
            return container.RegisterSingleton<IComposerFactory, MiplComposerFactory>();
        }
    }
}
