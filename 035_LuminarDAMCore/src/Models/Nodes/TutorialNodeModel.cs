using DBCoreWinWrapper;
using Common.Web.Licensing;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Filtering;
using Luminar.DAM.Core.Models.Filtering.ImagesFilters;
using Luminar.DAM.Core.Settings;


namespace Luminar.DAM.Core.Models.Nodes;

/// <summary>
/// TutorialNodeModel model.
/// </summary>
public class TutorialNodeModel : SmartFilterNodeModel
{
    private readonly ILicenseChecker _licenseChecker;
    private readonly ISmartFilterNameConverter _smartFilterNameConverter;
    private readonly IRawJpgPairProcessor _pairProcessor = new RawJpgPairProcessor();
    private CatalogNodeImagesSingleFilter _imagesFilter;

    /// <summary>
    /// Gets value indicating if the node is visible.
    /// </summary>
    public override bool IsVisible => Images?.Count > 0 && _licenseChecker.IsUserExist && (!_licenseChecker.IsLiteVersion || _licenseChecker.IsTrial);

    /// <summary>
    /// Gets value indicating if the node can be shown or hidden.
    /// </summary>
    public override bool CanBeHidden => _licenseChecker.IsLiteVersion;

    /// <summary>
    /// Gets node name.
    /// </summary>
    public override string Name => GetName();

    /// <summary>
    /// Gets value indicating if drag is supported on this node.
    /// </summary>
    public override bool CanDragImages => false;

    /// <summary>
    /// Initializes new instance of <see cref="TutorialNodeModel"/>.
    /// </summary>
    /// <param name="type">Tutorial node type.</param>
    /// <param name="parent">Reference to parent.</param>
    /// <param name="nodeManager">Reference to node manager.</param>
    /// <param name="licenseChecker">License checker.</param>
    /// <param name="dbSmartFilterWrapper">Smart filter.</param>
    /// <param name="selectQuery">Image select query.</param>
    /// <param name="smartFilterNameConverter">The smart filter name converter.</param>
    /// <param name="containerEventManager">Reference to container event manager.</param>
    public TutorialNodeModel(
        DefaultSmartFiltersEnum type,
        CatalogNodeModel parent,
        INodeManager nodeManager,
        ILicenseChecker licenseChecker,
        DBSmartFilterWrapper dbSmartFilterWrapper,
        DBImageSelectWrapper selectQuery,
        ISmartFilterNameConverter smartFilterNameConverter,
        ContainerEventManager containerEventManager)
        : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery, containerEventManager)
    {
        _licenseChecker = licenseChecker;
        _smartFilterNameConverter = smartFilterNameConverter;
    }

    public override CatalogNodeImagesFilter ImagesFilter
    {
        get
        {
            return _imagesFilter ??= new TutorialImagesFilter(SettingsProvider.DAMSettings, ExtendedId);
        }
    }

    protected override bool CanAddImage(IDAMImageModel imageModel)
    {
        // Only images with a non-zero TutorialId that are neither lost nor trashed belong here.
        return imageModel != null && imageModel.TutorialId != 0 &&
               !imageModel.IsLost &&
               !imageModel.IsTrashed;
    }

    /// <summary>
    /// The count comes from the loaded Images collection.
    /// </summary>
    public override int GetImagesCount()
    {
        return Images.Count;
    }

    public override bool HasImages()
    {
        return GetImagesCount() > 0;
    }

    protected override void AddImage(IDAMImageModel imageModel)
    {
        base.AddImage(imageModel);
        // Each added image is offered to this node's own RAW/JPG pairing.
        _pairProcessor.TryPair(imageModel);
    }

    protected override bool RemoveImage(IDAMImageModel imageModel)
    {
        bool result = base.RemoveImage(imageModel);
        if (result)
        {
            // A pair is undone only if this node's processor created it. Otherwise the image is
            // just dropped from the processor's tracking.
            if (ReferenceEquals(imageModel.RawJpgPairProcessor, _pairProcessor))
            {
                _pairProcessor.TryUnpair(imageModel);
            }
            else
            {
                _pairProcessor.Forget(imageModel);
            }
        }

        return result;
    }

    protected override void ClearImages()
    {
        base.ClearImages();
        // Pairing state is cleared along with the images, so no stale pairs remain.
        _pairProcessor.Clear();
    }

    private string GetName()
    {
        return _smartFilterNameConverter?.GetName(this);
    }

    public override void ChangeVisibility(bool isVisible)
    {
        RaiseVisibilityChanged(isVisible);
        // Hiding the node while it is open moves the view to All Photos, so the hidden node is not
        // left selected.
        if (!isVisible && NodeManager.CurrentNode is TutorialNodeModel)
        {
            NavigateAllPhotosCollection();
        }
    }
}
