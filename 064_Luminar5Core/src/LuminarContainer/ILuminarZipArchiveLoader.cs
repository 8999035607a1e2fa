/*
 * Loads a container asynchronously from the archive at the given path.
 */
namespace Luminar5.Core.LuminarContainer;

public interface ILuminarZipArchiveLoader
{
    Task LoadAsync(string containerPath);
}
