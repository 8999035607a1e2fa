/*
 * Supplies fixed application identity values (licensing name, application ID, application type and
 * bundle) to the shared base application-info type by overriding its members with constants.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Special;

namespace Luminar4.MainContent.Models
{
    public class L4ApplicationInfo : BaseApplicationInfo
    {
        public override string AppNameLicensing => "Luminar4";

        public override ApplicationIDEnum ApplicationID => ApplicationIDEnum.ID_Luminar;

        public override ApplicationTypeEnum ApplicationType => ApplicationTypeEnum.Luminar;

        public override BundleIdEnum BundleId => BundleIdEnum.App_Bundle;

        /// <summary>
        /// Every instance returns the same fixed preset group id.
        /// </summary>
        public override int DefaultPresetGroupId
        {
            get { return 5; }
        }
    }
}
