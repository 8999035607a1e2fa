using Luminar.DAM.Core.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Luminar.DAM.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Represents view model of tutorial scenario
    /// </summary>
    public interface IScenarioViewModel
    {
        /// <summary>
        /// Hints for step by step guide
        /// </summary>
        ObservableCollection<IHintViewModel> Hints
        {
            // An observable collection, so a UI bound to it sees hints added or removed. Replacing
            // the whole collection through the setter drops those bindings.
            get; set;
        }

        /// <summary>
        /// scenario id that uses for localize
        /// </summary>
        int Id
        {
            // Shared with IScenarioInfo.Id and used by GetScenarioById. Duplicate ids make lookup
            // ambiguous.
            get; set;
        }

        /// <summary>
        /// pat to original tutorial image file
        /// </summary>
        string ImageFileName
        {
            // The file name of the scenario image, kept apart from OriginalFileName so that the
            // two may differ.
            get; set;
        }

        /// <summary>
        /// scenario name for user
        /// </summary>
        string Name
        {
            get; set;
        }

        /// <summary>
        /// pat to original  tutorial image file with adjustment 
        /// </summary>
        string ImageFileState
        {
            get; set;
        }

        /// <summary>
        /// original tutorial image file name
        /// </summary>
        string OriginalFileName
        {
            get; set;
        }

        /// <summary>
        /// resource images for state
        /// </summary>
        IEnumerable<string> StateResources { 
            // The same role as IScenarioInfo.StateResources, carried onto the view model for use
            // once the scenario is loaded.
            get; set;
        }

        /// <summary>
        /// Subscribe step to
        /// </summary>
        void HookInterfaceElements();

        /// <summary>
        /// Unsubscribe step
        /// </summary>
        void UnHookInterfaceElements();
    }
}
