/*
 * Supplies fixed identity values for the application on top of BaseApplicationInfo, passing the
 * paths provider through to the base. The state version is read from
 * MiplInit.GetStateVersionString on every access.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Special;
using MiplWrapper;

namespace Luminar5.Core.Models;

public class L5ApplicationInfo : BaseApplicationInfo
{
    public L5ApplicationInfo(IPathsProvider pathsProvider) : base(pathsProvider)
    {
    }

    public override string AppNameLicensing => "LuminarNeo";

    public override ApplicationIDEnum ApplicationID => ApplicationIDEnum.Luminar5;

    public override ApplicationTypeEnum ApplicationType => ApplicationTypeEnum.ImageEditor;

    /// <summary>
    /// Evaluated on each read: IsWindowsStore picks the UWP bundle id, otherwise the plain Windows
    /// one.
    /// </summary>
    public override BundleIdEnum BundleId => IsWindowsStore ? BundleIdEnum.LuminarNeoWindowsUWP : BundleIdEnum.LuminarNeoWindows;

    public override int DefaultPresetGroupId => 0;

    public override string MiplStateVersion => MiplInit.GetStateVersionString();
}
