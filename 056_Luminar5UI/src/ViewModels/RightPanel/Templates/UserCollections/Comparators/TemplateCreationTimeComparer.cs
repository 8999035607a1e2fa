/*
 * Orders template view models newest first by comparing their models' creation dates in reverse.
 */
using System.Collections.Generic;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Comparators
{
    public class TemplateCreationTimeComparer : IComparer<BaseTemplateViewModel>
    {
        /// <summary>
        /// To show elements in order from most recently added.
        /// </summary>
        public int Compare(BaseTemplateViewModel x, BaseTemplateViewModel y)
        {
            // If either side or its Model is null, the result is -1 whichever order the arguments
            // come in. So Compare(a, b) and Compare(b, a) both return -1 when a has no model.
            if (x?.Model != null && y?.Model != null)
            {
                // y is compared with x, which reverses the usual order. If x was created earlier
                // than y, the result is positive, so y sorts ahead of x.
                return y.Model.CreationDate.CompareTo(x.Model.CreationDate);
            }

            return -1;
        }
    }
}
