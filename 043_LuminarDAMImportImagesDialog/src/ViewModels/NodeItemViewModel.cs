/*
 * Wraps a folder node for display in the target list, keeping its name, its depth and a left
 * margin derived from the depth for indentation.
 */
using Luminar.DAM.Core.Factories;
using Luminar.DAM.Core.Models.Nodes;
using Common.MVVM;
using System.Windows;

namespace Luminar.DAM.ImportImagesDialog.ViewModels
{
    public class NodeItemViewModel : ObservableItem
    {
        private string _name;
        private int _depth;
        private int _margin;

        private const int MarginStep = 10;

        public FolderNodeModel Folder { get; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        public int Depth
        {
            get => _depth;
            set
            {
                _depth = value;
                RaisePropertyChanged(() => Depth);
            }
        }
        public int Margin
        {
            get => _margin;
            set
            {
                _margin = value;
                RaisePropertyChanged(() => Margin);
            }
        }

        public NodeItemViewModel(FolderNodeModel folder, int depth)
        {
            Folder = folder;
            // Copied once at construction; later changes to the folder's name show up only if Name
            // is set again.
            Name = folder.Name;
            Depth = depth;
            // Ten units of indent per level below the top: depth 1 gives 0 and depth 3 gives 20.
            // The Depth setter does not recompute this later.
            Margin = (depth - 1) * MarginStep;
        }
    }
}
