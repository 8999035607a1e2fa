namespace Luminar.DAM.Core.DataModels;

/// <summary>
/// One source of the folder importer's batch overload.
/// </summary>
public class AddFolderParameters
{
}
