/*
 * Narrows the single-node catalog image filter so that only images reported as accessible can
 * pass, and inaccessible ones are rejected before the base class applies its own matching.
 */
using Luminar.DAM.Core.Models.Filtering.ImagesFilters;
using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Models.Filtering
{
    public class TrashImagesFilter : CatalogNodeImagesSingleFilter
    {
        #region Constructors

        public TrashImagesFilter(DAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }

        #endregion

        #region Filter overrides

        protected override bool OnFilter(IDAMImageModel model)
        {
            // An inaccessible image is rejected here without ever reaching the base filter's
            // checks.
            if (!model.GetIsAccessible())
            {
                return false;
            }

            return base.OnFilter(model);
        }
        #endregion
    }
}
