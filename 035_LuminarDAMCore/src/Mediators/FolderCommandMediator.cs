using System;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Mediators
{
    /// <summary>
    /// A command hook that carries a folder (or none) to its handler, whose availability does not
    /// depend on the folder; the handler tells when that availability may have changed.
    /// </summary>
    public class FolderCommandMediator
    {
        public Action<FolderNodeModel> ActionExecute { get; set; }

        public Func<bool> FunctionCanExecute { get; set; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute()
        {
            return FunctionCanExecute?.Invoke() ?? true;
        }

        public void Execute(FolderNodeModel folder)
        {
            if (CanExecute())
            {
                ActionExecute?.Invoke(folder);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
