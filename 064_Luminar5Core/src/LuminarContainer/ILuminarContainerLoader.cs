/*
 * Loads a container asynchronously from a directory given through the file-system abstraction.
 */
using System.IO.Abstractions;

namespace Luminar5.Core.LuminarContainer;

public interface ILuminarContainerLoader
{
    Task LoadAsync(IDirectoryInfo zipFileDirectory);
}
