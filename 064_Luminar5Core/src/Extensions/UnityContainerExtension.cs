/*
 * Registers the core module in a Unity container. It builds an L5InjectionModel from the container
 * and context, registers ImageComposerCreator as a singleton for the composer creator and storage
 * interfaces, and then lets the model's InitIOC do the remaining setup.
 */
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Settings.Application;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.ImageProcessing;
using Luminar5.Core.Models;
using Unity;

namespace Luminar5.Core.Extensions
{
    public static class UnityContainerExtension
    {
        public static void RegisterCore(this IUnityContainer container, InjectionModelContext context)
        {
            var injectionModel = new L5InjectionModel(container, context);
            container.RegisterSingletons<IImageComposerCreator, IImageComposerStorage, ImageComposerCreator>();
            injectionModel.InitIOC();
        }
    }
}
