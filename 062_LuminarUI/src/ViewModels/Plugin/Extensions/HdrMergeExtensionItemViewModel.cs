/*
 * Item view model for one HDR-merge image holding its exposure value `Ev`, shown as a signed
 * one-decimal `Description` under the header "EV" and appended in parentheses to the image name.
 */
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    public class HdrMergeExtensionItemViewModel : ExtensionItemViewModelBase, IHdrMergeExtensionItem
    {
        public double Ev { get; set; }

        public override string Description => GetSignedString();

        public override string Header => "EV";

        /// <summary>
        /// The format gives a sign to non-zero values: 1.5 shows as "+1.5", -0.7 as "-0.7" and 0 as
        /// "0.0".
        /// </summary>
        public override string ImageName => base.ImageName + " (" + Ev.ToString("+0.0;-0.0;0.0") + ")";

        private string GetSignedString()
        {
            // Only positive values get an explicit "+": 2 gives "+2.0", 0 gives "0.0", and
            // negatives keep the minus sign from formatting.
            return Ev > 0 ? "+" + string.Format("{0:F1}", Ev) : string.Format("{0:F1}", Ev);
        }

        public HdrMergeExtensionItemViewModel() : base()
        {
        }
    }
}
