/*
 * Asynchronously enters generative mode for one image model and a navigation target, and exits it.
 */
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Gallery.Interfaces
{
    public interface IGenerativeToolsNavigator
    {
        Task NavigateToGenerativeModeAsync(IDAMImageModel imageModel, NavigationToViewEnum mode);
        Task ExitGenerativeModeAsync();
    }
}
