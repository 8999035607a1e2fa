using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.DataModels;

/// <summary>
/// A folder to add to the catalogue: its path, the folder it goes in, and whether the folders in
/// it come too.
/// </summary>
public class AddFolderParameters
{
    public string Path { get; set; }

    public FolderNodeModel Parent { get; set; }

    public bool IncludeSubfolders { get; set; } = true;
}
