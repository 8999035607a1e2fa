using System.Collections.Generic;
using Common.Infrastructure.Mediators.Base;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Mediators
{
    /// <summary>
    /// The commands on the catalogue's nodes: albums, the selected image's folder and day, and the
    /// opened images.
    /// </summary>
    public class NodeCommandManager
    {
        /// <summary>
        /// Creates an album of the images given (null: the selected ones).
        /// </summary>
        public ParametricCommandMediator<List<IDAMImageModel>> CreateCollection { get; } = new ParametricCommandMediator<List<IDAMImageModel>>();
        public ParametricCommandMediator<List<IDAMImageModel>> RemoveFromCollection { get; } = new ParametricCommandMediator<List<IDAMImageModel>>();
        public ParametricCommandMediator<List<IDAMImageModel>> RemoveFromOpenedImages { get; } = new ParametricCommandMediator<List<IDAMImageModel>>();

        /// <summary>
        /// Opens the import dialog for the folder given (null: for the catalogue's folders).
        /// </summary>
        public FolderCommandMediator ImportImages { get; } = new FolderCommandMediator();

        /// <summary>
        /// Adds a folder that the user chooses to the catalogue (the folder given: where to put it).
        /// </summary>
        public FolderCommandMediator AddRefFolder { get; } = new FolderCommandMediator();

        /// <summary>
        /// Adds the folder at the path given to the catalogue.
        /// </summary>
        public ParametricCommandMediator<string> AddRefFolderByPath { get; } = new ParametricCommandMediator<string>();

        /// <summary>
        /// Asks the user where the missing folder given now is.
        /// </summary>
        public FolderCommandMediator LocateFolder { get; } = new FolderCommandMediator();

        /// <summary>
        /// Creates a folder inside the selected folder.
        /// </summary>
        public CommandMediator CreateSubFolder { get; } = new CommandMediator();

        public CommandMediator GoToFolder { get; } = new CommandMediator();
        public CommandMediator GoToDayNode { get; } = new CommandMediator();
    }
}
