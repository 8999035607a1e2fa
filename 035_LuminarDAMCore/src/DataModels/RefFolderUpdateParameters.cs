/*
 * Groups a folder node with the paths added to it and the paths removed from it, so they travel as
 * one argument. Every property can be reassigned after construction.
 */
namespace Luminar.DAM.Core.DataModels;

using System.Collections.Generic;
using Luminar.DAM.Core.Models.Nodes;

public class RefFolderUpdateParameters
{
    public FolderNodeModel RefFolder { get; set; }

    public IReadOnlyCollection<string> AddedPaths { get; set; }

    public IReadOnlyCollection<string> RemovedPaths { get; set; }

    public RefFolderUpdateParameters(FolderNodeModel refFolder, IReadOnlyCollection<string> addedPaths, IReadOnlyCollection<string> removedPaths)
    {
        RefFolder = refFolder;
        AddedPaths = addedPaths;
        RemovedPaths = removedPaths;
    }
}
