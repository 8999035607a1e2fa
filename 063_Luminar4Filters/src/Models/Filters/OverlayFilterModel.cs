/*
 * Models one overlay texture layer. It keeps an OverlayTexturesModel built from the filter's
 * texture data and a pair of flip buttons bound to the FlipH and FlipV effects. The displayed name
 * comes from the texture and falls back to the base filter name. The item list drops the
 * UseCorners parameter and adds a margin and the flip buttons. Selection is tracked here: Select
 * runs CreateEditIfNeed before marking the layer selected, and SelectionChanged fires only when
 * the state actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Storages.Files;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Filters;
using Common.Settings;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Helpers;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Buttons;
using Luminar4.Filters.Models.Textures;
using Prism.Events;
using System.IO.Abstractions;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.Interfaces;
using Common.Infrastructure.ImageProcessing.Layers;

namespace Luminar4.Filters.Models.Filters;

public class OverlayFilterModel : FilterModel
{
    private readonly TextureFlipButtonsViewModel _flipTextureButton;
    private readonly OverlayTexturesModel _model;

    public override string Name => GetFilterName();

    public bool IsSelected { get; private set; }

    public event Action<bool> SelectionChanged;

    /// <summary>
    /// A single margin instance is created with the model and reused by every GetFilterItems call.
    /// </summary>
    private readonly MarginItemViewModel _margin = new MarginItemViewModel(MarginItemsEnum.SmallMargin);

    public OverlayFilterModel(
        IFilterDTO filter,
        IEffectsFactory effectsFactory,
        IPathsProvider pathsProvider,
        ICommonSettings commonSettings,
        IEditsManager editsManager,
        IMaskManager maskManager,
        IFiltersAvailabilityProvider filtersAvailabilityProvider,
        IExtensionsManager extensionsManager,
        IFileSystem fileSystem,
        IEventAggregator eventAggregator,
        IDescriptionInfoProvider descriptionInfoProvider,
        IFreemiumFeatureHelper freemiumFeatureHelper)
        : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
    {
        var dataModel = GetTexture();
        var resourcesProvider = new OverlayResourcesProvider(pathsProvider);

        _model = new OverlayTexturesModel(dataModel, commonSettings, resourcesProvider, editsManager, extensionsManager, fileSystem);

        // The flip buttons are enabled from construction and drive the FlipH and FlipV effects
        // directly.
        _flipTextureButton = new TextureFlipButtonsViewModel(GetEffect("FlipH"),
            GetEffect("FlipV"))
            {
                IsEnabled = true
            };
    }

    /// <summary>
    /// Application-level selection of this overlay layer.
    /// </summary>
    public void Select()
    {
        // CreateEditIfNeed runs before the selection flag changes, so SelectionChanged handlers
        // observe the layer after that call has completed.
        CreateEditIfNeed();
        SetSelected(true);
    }

    /// <summary>
    /// Application-level unselection of this overlay layer.
    /// </summary>
    public void UnSelect()
    {
        SetSelected(false);
    }

    /// <summary>
    /// Inserts additional UI elements (margin and flip buttons) into the filter item list.
    /// </summary>
    public override List<IFilterItem> GetFilterItems()
    {
        // Items whose parameter name is UseCorners are removed before the inserts, so the
        // positions 3 and 4 count from the filtered list.
        var items = base.GetFilterItems()
            .Where(x => x.GetParamName() != "UseCorners")
            .ToList();

        // Inserting at index 3 needs at least three items left after filtering, otherwise
        // List.Insert throws ArgumentOutOfRangeException. The margin lands directly before the
        // flip buttons.
        items.Insert(3, _margin);
        items.Insert(4, _flipTextureButton);

        return items;
    }

    /// <summary>
    /// Returns current overlay resource.
    /// </summary>
    public ResourceInfo GetResource()
    {
        // The resource info is read from the current texture on every call, so it reflects the
        // latest SetOverlay.
        var resourceInfo = TexturesOptionalDataHelper.GetResourceInfo(GetTexture());

        return resourceInfo;
    }

    /// <summary>
    /// Sets overlay resource.
    /// </summary>
    public void SetOverlay(ResourceInfo resourceInfo)
    {
        var texture = GetTexture();

        texture.UpdateTexture(resourceInfo, true);
    }

    /// <summary>
    /// Returns the texture name, or the default filter name if there is none.
    /// </summary>
    private string GetFilterName()
    {
        // When the helper returns null for the texture name, the base filter name is used instead.
        var name = TexturesOptionalDataHelper.GetName(_model.TextureName);

        return name ?? base.Name;
    }

    /// <summary>
    /// Updates selection state and notifies about changes.
    /// </summary>
    private void SetSelected(bool isSelected)
    {
        // Repeated Select or UnSelect calls with an unchanged state return here, so
        // SelectionChanged fires only on a real transition.
        if (IsSelected == isSelected)
            return;

        IsSelected = isSelected;

        SelectionChanged?.Invoke(isSelected);
    }
}
