using System.Threading;
using DBCoreWinWrapper;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Filtering;
using Luminar.DAM.Core.Models.Filtering.ImagesFilters;
using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Models.Nodes;

/// <summary>
/// LuminarMobileNodeModel node.
/// </summary>
public class LuminarMobileNodeModel : SmartFilterNodeModel
{
    private CatalogNodeImagesFilter _imagesFilter;
    private readonly ILicenseChecker _licenseChecker;
    private readonly IExtensionsManager _extensionsManager;

    /// <summary>
    /// Gets value indicating if the node can be shown or hidden.
    /// </summary>
    public override bool CanBeHidden => true;

    /// <summary>
    /// Gets value indicating if the node is visible.
    /// </summary>
    public override bool IsVisible => _extensionsManager.IsCrossDeviceEditingAvailable || _licenseChecker.GetIsEcosystemAvailable();

    /// <summary>
    /// Gets images filter for the node.
    /// </summary>
    public override CatalogNodeImagesFilter ImagesFilter => _imagesFilter ??= CreateImagesFilter(this);

    /// <summary>
    /// Initializes new instance of <see cref="LuminarMobileNodeModel"/>.
    /// </summary>
    /// <param name="type">Node type.</param>
    /// <param name="parent">Reference to parent node.</param>
    /// <param name="nodeManager">Reference to node manager.</param>
    /// <param name="dbSmartFilter">Reference to smart filter query.</param>
    /// <param name="selectQuery">Reference to image select query.</param>
    public LuminarMobileNodeModel(
        DefaultSmartFiltersEnum type,
        CatalogNodeModel parent,
        INodeManager nodeManager,
        DBSmartFilterWrapper dbSmartFilter,
        DBImageSelectWrapper selectQuery,
        ContainerEventManager containerEventManager,
        ILicenseChecker licenseChecker,
        IExtensionsManager extensionsManager) 
        : base(type, parent, nodeManager, dbSmartFilter, selectQuery, containerEventManager)
    {
        _licenseChecker = licenseChecker;
        _extensionsManager = extensionsManager;
    }

    /// <inheritdoc />
    protected override bool CanAddImage(IDAMImageModel imageModel)
    {
        // Only cloud containers supply images to this node. Without a container event manager it
        // accepts nothing.
        if (ContainerEventManager == null || !ContainerEventManager.LuminarContainer.IsCloud)
        {
            return false;
        }

        return base.CanAddImage(imageModel);
    }

    /// <inheritdoc />
    protected override void UpdateIsFullMetadataRead(IEnumerable<IDAMImageModel> images)
    {
        // Metadata is marked fully read right away and never reset, because
        // RefreshIsFullMetadataRead does nothing here.
        if (!Volatile.Read(ref _isFullMetadataRead))
        {
            Volatile.Write(ref _isFullMetadataRead, true);
        }
    }

    protected override void RefreshIsFullMetadataRead()
    {
        // Do nothing
    }

    private LuminarMobileImagesFilter CreateImagesFilter(CatalogNodeModel model)
    {
        return new LuminarMobileImagesFilter(SettingsProvider.DAMSettings, model.ExtendedId);
    }
}
