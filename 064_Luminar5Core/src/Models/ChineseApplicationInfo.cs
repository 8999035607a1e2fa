/*
 * Supplies the fixed identity values for the Chinese build on top of BaseApplicationInfo:
 * licensing name, application ID, standard type, a zero default preset group and a bundle ID that
 * depends on IsWindowsStore. The distributor type is computed once from AppName in the constructor
 * and then returned unchanged.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;

namespace Luminar5.Core.Models
{
    public class ChineseApplicationInfo : BaseApplicationInfo
    {
        private DistributorType _distributorType;

        public override string AppNameLicensing => "LuminarNeo";

        public override ApplicationIDEnum ApplicationID => ApplicationIDEnum.LuminarNeoChina;

        public override ApplicationTypeEnum ApplicationType => ApplicationTypeEnum.Standard;

        public override DistributorType DistributorType => _distributorType;

        public override BundleIdEnum BundleId
        {
            get
            {
                if (!IsWindowsStore)
                {
                    return BundleIdEnum.LuminarNeoChina;
                }

                return BundleIdEnum.LuminarNeoChinaMS;
            }
        }

        public override bool IsChineseVersion => true;

        public override int DefaultPresetGroupId => 0;


        public ChineseApplicationInfo(IPathsProvider pathsProvider) : base(pathsProvider)
        {
            // AppName comes from the base class, so the base constructor must already have run;
            // the result is cached because DistributorType only reads the field.
            _distributorType = ApplicationHelper.GetDistributorType(AppName);
        }
    }
}
