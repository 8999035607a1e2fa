using Common.Settings.Application;
using Luminar.DAM.Core.Mediators;
using Luminar5.Core.Extensions;
using Luminar5.UI.Models;
using Unity;

namespace Luminar5.UI.Extensions
{
    /// <summary>
    /// Container registration entry point for the program: the core module first, then this
    /// module's injection model, whose registrations replace the core's where both name a type.
    /// </summary>
    public static class UnityContainerExtension
    {
        public static void RegisterAllTypes(this IUnityContainer container, InjectionModelContext context)
        {
            container.RegisterCore(context);
            // The catalogue's command managers: one set, shared by the menus that raise the
            // commands and the managers that handle them, under its interface and its own name.
            container.RegisterSingleton<DAMCommandMediatorContainer>()
                .RegisterFactory<IDAMCommandMediatorContainer>(c => c.Resolve<DAMCommandMediatorContainer>());
            new L5UIInjectionModel(context, container).InitIOC();
        }
    }
}
