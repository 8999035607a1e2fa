/*
 * Produces a smart filter's display name: the single-image-edits filter gets a fixed translated
 * label, and every other filter gets its translated DBName.
 */
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar4.MainContent.Converters
{
    public class SmartFilterNameConverter : ISmartFilterNameConverter
    {
        public string GetName(SmartFilterNodeModel smartFilterModel)
        {
            if (smartFilterModel.SmartFilterType == DefaultSmartFiltersEnum.SingleImagesEdits)
                return TranslatorExtension.Translate("Single Image Edits");

            // A null DBName yields an empty string rather than null.
            return smartFilterModel.DBName?.Translate()  ?? string.Empty;
        }
    }
}
