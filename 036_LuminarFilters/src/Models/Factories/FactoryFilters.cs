/*
 * Turns filter DTOs into UI objects for the filter panel in two separate ways. GetView looks up a
 * view provider by FilterType in a table that the static constructor fills once, and lets that
 * provider build a FrameworkElement. GetFilter instead builds a fresh model and wraps it in its
 * view model through a switch. Providers live as long as the class and are shared by every GetView
 * call, and Reset forwards to each of them. The two paths are keyed by the same enum but kept
 * apart, so a new filter type needs both a table entry and a switch case.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Luminar.Filters.Models.Factories.Providers;
using Luminar.Filters.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using FMAdvancedContrast = Luminar.Filters.Models.Filters.AdvancedContrast;
using FMBiColorToning = Luminar.Filters.Models.Filters.BiColorToning;
using FMBWConversion = Luminar.Filters.Models.Filters.BWConversion;
using FMChannelMixer = Luminar.Filters.Models.Filters.ChannelMixer;
using FMClarity = Luminar.Filters.Models.Filters.Clarity;
using FMColorBalance = Luminar.Filters.Models.Filters.ColorBalance;
using FMColorContrast = Luminar.Filters.Models.Filters.ColorContrast;
using FMColorTemperature = Luminar.Filters.Models.Filters.ColorTemperature;
using FMCrossProcessing = Luminar.Filters.Models.Filters.CrossProcessing;
using FMCurves = Luminar.Filters.Models.Filters.Curves;
using FMDetailsEnhancer = Luminar.Filters.Models.Filters.DetailsEnhancer;
using FMDodgeBurn = Luminar.Filters.Models.Filters.DodgeBurn;
using FMDramatic = Luminar.Filters.Models.Filters.Dramatic;
using FMExposure = Luminar.Filters.Models.Filters.Exposure;
using FMFog = Luminar.Filters.Models.Filters.Fog;
using FMGoldenHour = Luminar.Filters.Models.Filters.GoldenHour;
using FMGrain = Luminar.Filters.Models.Filters.Grain;
using FMHighKey = Luminar.Filters.Models.Filters.HighKey;
using FMHighlightsShadows = Luminar.Filters.Models.Filters.HighlightsShadows;
using FMHSL = Luminar.Filters.Models.Filters.HSL;
using FMImageRadiance = Luminar.Filters.Models.Filters.ImageRadiance;
using FMLensVignette = Luminar.Filters.Models.Filters.LensVignette;
using FMMatteLook = Luminar.Filters.Models.Filters.MatteLook;
using FMMicrostructure = Luminar.Filters.Models.Filters.Microstructure;
using FMOrtonEffect = Luminar.Filters.Models.Filters.OrtonEffect;
using FMPhotoFilter = Luminar.Filters.Models.Filters.PhotoFilter;
using FMPolarizingFilter = Luminar.Filters.Models.Filters.PolarizingFilter;
using FMRemoveColorCast = Luminar.Filters.Models.Filters.RemoveColorCast;
using FMSharpening = Luminar.Filters.Models.Filters.Sharpening;
using FMSkyEnhancer = Luminar.Filters.Models.Filters.SkyEnhancer;
using FMSoftFocus = Luminar.Filters.Models.Filters.SoftFocus;
using FMSoftGlow = Luminar.Filters.Models.Filters.SoftGlow;
using FMSplitColorWarmth = Luminar.Filters.Models.Filters.SplitColorWarmth;
using FMSplitToning = Luminar.Filters.Models.Filters.SplitToning;
using FMStructure = Luminar.Filters.Models.Filters.Structure;
using FMStructureNew = Luminar.Filters.Models.Filters.StructureNew;
using FMTextureOverlay = Luminar.Filters.Models.Filters.TextureOverlay;
using FMTone = Luminar.Filters.Models.Filters.Tone;
using FMTopBottomLighting = Luminar.Filters.Models.Filters.TopBottomLighting;
using FMVignette = Luminar.Filters.Models.Filters.Vignette;
using VMAdvancedContrast = Luminar.Filters.ViewModels.Filters.AdvancedContrastViewModel;
using VMBiColorToning = Luminar.Filters.ViewModels.Filters.BiColorToningViewModel;
using VMBWConversion = Luminar.Filters.ViewModels.Filters.BWConversionViewModel;
using VMChannelMixer = Luminar.Filters.ViewModels.Filters.ChannelMixerViewModel;
using VMClarity = Luminar.Filters.ViewModels.Filters.ClarityViewModel;
using VMColorBalance = Luminar.Filters.ViewModels.Filters.ColorBalanceViewModel;
using VMColorContrast = Luminar.Filters.ViewModels.Filters.ColorContrastViewModel;
using VMColorTemperature = Luminar.Filters.ViewModels.Filters.ColorTemperatureViewModel;
using VMCrossProcessing = Luminar.Filters.ViewModels.Filters.CrossProcessingViewModel;
using VMCurves = Luminar.Filters.ViewModels.Filters.CurvesViewModel;
using VMDetailsEnhancer = Luminar.Filters.ViewModels.Filters.DetailsEnhancerViewModel;
using VMDodgeBurn = Luminar.Filters.ViewModels.Filters.DodgeBurnViewModel;
using VMDramatic = Luminar.Filters.ViewModels.Filters.DramaticViewModel;
using VMExposure = Luminar.Filters.ViewModels.Filters.ExposureViewModel;
using VMFog = Luminar.Filters.ViewModels.Filters.FogViewModel;
using VMGoldenHour = Luminar.Filters.ViewModels.Filters.GoldenHourViewModel;
using VMGrain = Luminar.Filters.ViewModels.Filters.GrainViewModel;
using VMHighKey = Luminar.Filters.ViewModels.Filters.HighKeyViewModel;
using VMHighlightsShadows = Luminar.Filters.ViewModels.Filters.HighlightsShadowsViewModel;
using VMHSL = Luminar.Filters.ViewModels.Filters.HSLViewModel;
using VMImageRadiance = Luminar.Filters.ViewModels.Filters.ImageRadianceViewModel;
using VMLensVignette = Luminar.Filters.ViewModels.Filters.LensVignetteViewModel;
using VMMatteLook = Luminar.Filters.ViewModels.Filters.MatteLookViewModel;
using VMMicrostructure = Luminar.Filters.ViewModels.Filters.MicrostructureViewModel;
using VMOrtonEffect = Luminar.Filters.ViewModels.Filters.OrtonEffectViewModel;
using VMPhotoFilter = Luminar.Filters.ViewModels.Filters.PhotoFilterViewModel;
using VMPolarizingFilter = Luminar.Filters.ViewModels.Filters.PolarizingFilterViewModel;
using VMRemoveColorCast = Luminar.Filters.ViewModels.Filters.RemoveColorCastViewModel;
using VMSharpening = Luminar.Filters.ViewModels.Filters.SharpeningViewModel;
using VMSkyEnhancer = Luminar.Filters.ViewModels.Filters.SkyEnhancerViewModel;
using VMSoftFocus = Luminar.Filters.ViewModels.Filters.SoftFocusViewModel;
using VMSoftGlow = Luminar.Filters.ViewModels.Filters.SoftGlowViewModel;
using VMSplitColorWarmth = Luminar.Filters.ViewModels.Filters.SplitColorWarmthViewModel;
using VMSplitToning = Luminar.Filters.ViewModels.Filters.SplitToningViewModel;
using VMStructure = Luminar.Filters.ViewModels.Filters.StructureViewModel;
using VMStructureNew = Luminar.Filters.ViewModels.Filters.StructureNewViewModel;
using VMTextureOverlay = Luminar.Filters.ViewModels.Filters.TextureOverlayViewModel;
using VMTone = Luminar.Filters.ViewModels.Filters.ToneViewModel;
using VMTopBottomLighting = Luminar.Filters.ViewModels.Filters.TopBottomLightingViewModel;
using VMVignette = Luminar.Filters.ViewModels.Filters.VignetteViewModel;
using VMLensCorrection = Luminar.Filters.ViewModels.Filters.LensCorrectionViewModel;
using Luminar.Filters.ViewModels.Filters;
using Common.Core.Interfaces.Filters.Common;
using FilterTypes = Common.Infrastructure.Enums.Filters;

namespace Luminar.Filters.Models.Factories
{
    /// <summary>
    /// Static, with the provider table as its only state, so every caller in the process sees the
    /// same provider instances.
    /// </summary>
    public static class FactoryFilters
    {
        /// <summary>
        /// Keyed by the filter enum, and each key holds its own provider instance. Only the static
        /// constructor assigns or adds to it, so after type initialization every use is a read.
        /// </summary>
        private static Dictionary<FilterTypes, FilterViewProviderBase> _providers;

        /// <summary>
        /// Runs once, before the first use of FactoryFilters. Dictionary.Add throws
        /// ArgumentException on a repeated key. Registering an enum value twice would therefore
        /// make the type initializer fail, and every later call into this class would throw
        /// TypeInitializationException.
        /// </summary>
        static FactoryFilters()
        {
            // Built fresh here; no other code in this class replaces the dictionary.
            _providers = new Dictionary<FilterTypes, FilterViewProviderBase>();
            // Each line pairs one enum value with a new provider instance. A filter type is served
            // by GetView only if it has a line here, whatever cases GetFilter covers.
            _providers.Add(FilterTypes.AdjustableGradientFilter, new AdjustableGradientViewProvider());
            _providers.Add(FilterTypes.AdvancedContrast,         new AdvancedContrastViewProvider());
            _providers.Add(FilterTypes.BiColorToning,            new BiColorToningViewProvider());
            _providers.Add(FilterTypes.BrightnessContrast,       new BrightnessContrastViewProvider());
            _providers.Add(FilterTypes.BWConversion,             new BWConversionViewProvider());
            _providers.Add(FilterTypes.ChannelMixer,             new ChannelMixerViewProvider());
            _providers.Add(FilterTypes.Clarity,                  new ClarityViewProvider());
            _providers.Add(FilterTypes.ColorBalance,             new ColorBalanceViewProvider());
            _providers.Add(FilterTypes.ColorContrast,            new ColorContrastViewProvider());
            _providers.Add(FilterTypes.ColorTemperature,         new ColorTemperatureViewProvider());
            _providers.Add(FilterTypes.CrossProcessing,          new CrossProcessingViewProvider());
            _providers.Add(FilterTypes.Curves,                   new CurvesViewProvider());
            _providers.Add(FilterTypes.Dehaze,                   new DehazeViewProvider());
            _providers.Add(FilterTypes.Definition,               new DehazeViewProvider());
            _providers.Add(FilterTypes.Dramatic,                 new DramaticViewProvider());
            _providers.Add(FilterTypes.Exposure,                 new ExposureViewProvider());
            _providers.Add(FilterTypes.DynamicContrast,          new DynamicContrastViewProvider());
            _providers.Add(FilterTypes.Fog,                      new FogViewProvider());
            _providers.Add(FilterTypes.FoliageEnhancer,          new FoliageEnhancerViewProvider());
            _providers.Add(FilterTypes.GoldenHour,               new GoldenHourViewProvider());
            _providers.Add(FilterTypes.Grain,                    new GrainViewProvider());
            _providers.Add(FilterTypes.HighKey,                  new HighKeyViewProvider());
            _providers.Add(FilterTypes.HighlightsShadows,        new HighlightsShadowsViewProvider());
            _providers.Add(FilterTypes.HSL,                      new HSLViewProvider());
            _providers.Add(FilterTypes.ImageRadiance,            new ImageRadianceViewProvider());
            _providers.Add(FilterTypes.Microstructure,           new MicrostructureViewProvider());
            _providers.Add(FilterTypes.OrtonEffect,              new OrtonEffectViewProvider());
            _providers.Add(FilterTypes.PhotoFilter,              new PhotoFilterViewProvider());
            _providers.Add(FilterTypes.PolarizingFilter,         new PolarizingFilterViewProvider());
            _providers.Add(FilterTypes.RemoveColorCast,          new RemoveColorCastViewProvider());
            _providers.Add(FilterTypes.SaturationVibrance,       new SaturationVibranceViewProvider());
            _providers.Add(FilterTypes.Sharpening,               new SharpeningViewProvider());
            _providers.Add(FilterTypes.SoftFocus,                new SoftFocusViewProvider());
            _providers.Add(FilterTypes.SoftGlow,                 new SoftGlowViewProvider());
            _providers.Add(FilterTypes.SplitColorWarmth,         new SplitColorWarmthViewProvider());
            _providers.Add(FilterTypes.SplitToning,              new SplitToningViewProvider());
            _providers.Add(FilterTypes.Structure,                new StructureViewProvider());
            _providers.Add(FilterTypes.TextureOverlay,           new TextureOverlayViewProvider());
            _providers.Add(FilterTypes.Tone,                     new ToneViewProvider());
            _providers.Add(FilterTypes.TopBottomLighting,        new TopBottomLightingViewProvider());
            _providers.Add(FilterTypes.Vignette,                 new VignetteViewProvider());
            _providers.Add(FilterTypes.LensCorrection,           new LensCorrectionViewProvider());
            _providers.Add(FilterTypes.LensVignette,             new LensVignetteViewProvider());
            _providers.Add(FilterTypes.HdrToneLayer,             new HDRToneLayerViewProvider());
            _providers.Add(FilterTypes.ColorFilter,              new ColorFilterViewProvider());
            _providers.Add(FilterTypes.StructureLayerFilter,     new HDRToneLayerViewProvider());
            _providers.Add(FilterTypes.LUTMappingEffect,         new LUTMappingEffectViewProvider());
            _providers.Add(FilterTypes.QuickDenoise,             new QuickDenoiseViewProvider());
            _providers.Add(FilterTypes.DetailsEnhancer,          new DetailsEnhancerViewProvider());
            _providers.Add(FilterTypes.DodgeBurn,                new DodgeBurnViewProvider());
            // HDRBasic and HDRComposite use the same provider class but get separate instances, so
            // they share no provider object and Reset reaches both.
            _providers.Add(FilterTypes.HDRBasic,                 new HDRBasicViewProvider());
            _providers.Add(FilterTypes.HDRComposite,             new HDRBasicViewProvider());
            _providers.Add(FilterTypes.Develop,                  new DevelopViewProvider());
            _providers.Add(FilterTypes.Denoise,                  new DenoiseViewProvider());
            _providers.Add(FilterTypes.BrillianceWarmth,         new BrillianceWarmthViewProvider());
            _providers.Add(FilterTypes.HueShift,                 new HueShiftViewProvider());
            _providers.Add(FilterTypes.SunLightRays,             new SunLightRaysViewProvider());
            _providers.Add(FilterTypes.MatteLook,                new MatteLookViewProvider());
            _providers.Add(FilterTypes.BlacksWhites,             new BlacksWhitesViewProvider());
            _providers.Add(FilterTypes.SkyEnhancer,              new SkyEnhancerViewProvider());
        }

        /// <summary>
        /// Calls Reset on every registered provider, including each instance of a provider class
        /// that is registered more than once. What each provider clears is decided by its own
        /// Reset.
        /// </summary>
        public static void Reset()
        {
            foreach (KeyValuePair<FilterTypes, FilterViewProviderBase> keyValuePair in FactoryFilters._providers)
            {
                keyValuePair.Value.Reset();
            }
        }

        /// <summary>
        /// Builds the on-screen element for one filter by handing every argument to the provider
        /// registered for its FilterType. Unlike GetFilter, it builds no model here; anything the
        /// provider needs comes from these arguments. activeLayout and activeLayoutChangedCallback
        /// pass through untouched for the provider to use.
        /// </summary>
        public static FrameworkElement GetView(FiltersGroupModel parent, IFilterDTO filter, IImageDocument document, IRenderManager renderManager, ILayout activeLayout, Action<ILayout> activeLayoutChangedCallback)
        {
            // The dictionary indexer throws KeyNotFoundException for a type with no entry instead
            // of returning null. Create takes filter before parent, the reverse of this method's
            // own parameter order.
            return _providers[filter.FilterType].Create(filter, parent, document, renderManager, activeLayout, activeLayoutChangedCallback);
        }

        /// <summary>
        /// Builds a new model and view model pair on every call, with no caching, unlike the shared
        /// providers behind GetView. Each model gets the owning group, the DTO and the document,
        /// and only the Curves model also gets the render manager. An enum value with no case falls
        /// through to the NotImplementedException at the end.
        /// </summary>
        public static BaseFilterViewModel GetFilter(FiltersGroupModel parent, IFilterDTO filter, IImageDocument document, Common.Core.Interfaces.IRenderManager renderManager)
        {

            // Every case returns at once, so no case runs into the next. Type names appear in
            // mixed forms: VM or FM aliases, ViewModels.Filters. and Filters. prefixes, or bare
            // names from the imported view model namespace. Inside this namespace, Filters.
            // resolves to the same model namespace the FM aliases point at, so the enum is named
            // through the FilterTypes alias instead.
            switch (filter.FilterType)
            {
                case FilterTypes.AdjustableGradientFilter:
                    // The model is built first from the parent group, DTO and document, then
                    // handed to the view model constructor. The view model receives only the
                    // model, not the DTO or the document.
                    return new ViewModels.Filters.AdjustableGradientViewModel
                    (
                        new Filters.AdjustableGradient(parent, filter, document)
                    );
                case FilterTypes.AdvancedContrast:
                    return new VMAdvancedContrast
                    (
                        new FMAdvancedContrast(parent, filter, document)
                    );
                case FilterTypes.BiColorToning:
                    return new VMBiColorToning
                    (
                        new FMBiColorToning(parent, filter, document)
                    );
                case FilterTypes.BrightnessContrast:
                    return new ViewModels.Filters.BrightnessContrastViewModel
                    (
                        new Filters.BrightnessContrast(parent, filter, document)
                    );
                case FilterTypes.BWConversion:
                    return new VMBWConversion
                    (
                        new FMBWConversion(parent, filter, document)
                    );
                case FilterTypes.ChannelMixer:
                    return new VMChannelMixer
                    (
                        new FMChannelMixer(parent, filter, document)
                    );
                case FilterTypes.Clarity:
                    return new VMClarity
                    (
                        new FMClarity(parent, filter, document)
                    );
                case FilterTypes.ColorBalance:
                    return new VMColorBalance
                    (
                        new FMColorBalance(parent, filter, document)
                    );
                case FilterTypes.ColorContrast:
                    return new VMColorContrast
                    (
                        new FMColorContrast(parent, filter, document)
                    );
                case FilterTypes.ColorTemperature:
                    return new VMColorTemperature
                    (
                        new FMColorTemperature(parent, filter, document)
                    );
                case FilterTypes.CrossProcessing:
                    return new VMCrossProcessing
                    (
                        new FMCrossProcessing(parent, filter, document)
                    );
                // Curves is the only case that passes renderManager on; every other model here
                // takes three arguments.
                case FilterTypes.Curves:
                    return new VMCurves
                    (
                        new FMCurves(parent, filter, document, renderManager)
                    );
                case FilterTypes.Dehaze:
                    return new ViewModels.Filters.DehazeViewModel
                    (
                        new Filters.Dehaze(parent, filter, document)
                    );
                // Definition builds the same DetailsEnhancer model and view model pair as the
                // DetailsEnhancer case further down. Here it reaches them through the FM and VM
                // aliases.
                case FilterTypes.Definition:
                    return new VMDetailsEnhancer
                    (
                        new FMDetailsEnhancer(parent, filter, document)
                    );
                case FilterTypes.Dramatic:
                    return new VMDramatic
                    (
                        new FMDramatic(parent, filter, document)
                    );
                case FilterTypes.Exposure:
                    return new VMExposure
                    (
                        new FMExposure(parent, filter, document)
                    );
                case FilterTypes.DynamicContrast:
                    return new ViewModels.Filters.DynamicContrastViewModel
                    (
                        new Filters.DynamicContrast(parent, filter, document)
                    );
                case FilterTypes.Fog:
                    return new VMFog
                    (
                        new FMFog(parent, filter, document)
                    );
                case FilterTypes.FoliageEnhancer:
                    return new ViewModels.Filters.FoliageEnhancerViewModel
                    (
                        new Filters.FoliageEnhancer(parent, filter, document)
                    );
                case FilterTypes.GoldenHour:
                    return new VMGoldenHour
                    (
                        new FMGoldenHour(parent, filter, document)
                    );
                case FilterTypes.Grain:
                    return new VMGrain
                    (
                        new FMGrain(parent, filter, document)
                    );
                case FilterTypes.HighKey:
                    return new VMHighKey
                    (
                        new FMHighKey(parent, filter, document)
                    );
                case FilterTypes.HighlightsShadows:
                    return new VMHighlightsShadows
                    (
                        new FMHighlightsShadows(parent, filter, document)
                    );
                case FilterTypes.HSL:
                    return new VMHSL
                    (
                        new FMHSL(parent, filter, document)
                    );
                case FilterTypes.ImageRadiance:
                    return new VMImageRadiance
                    (
                        new FMImageRadiance(parent, filter, document)
                    );
                // Written with ViewModels.Filters. and Filters. prefixes instead of aliases, but
                // it resolves to the same two namespaces as the aliased cases.
                case FilterTypes.Microstructure:
                    return new ViewModels.Filters.MicrostructureViewModel
                    (
                        new Filters.Microstructure(parent, filter, document)
                    );
                case FilterTypes.OrtonEffect:
                    return new VMOrtonEffect
                    (
                        new FMOrtonEffect(parent, filter, document)
                    );
                case FilterTypes.PhotoFilter:
                    return new VMPhotoFilter
                    (
                        new FMPhotoFilter(parent, filter, document)
                    );
                case FilterTypes.PolarizingFilter:
                    return new VMPolarizingFilter
                    (
                        new FMPolarizingFilter(parent, filter, document)
                    );
                case FilterTypes.RemoveColorCast:
                    return new VMRemoveColorCast
                    (
                        new FMRemoveColorCast(parent, filter, document)
                    );
                case FilterTypes.SaturationVibrance:
                    return new ViewModels.Filters.SaturationVibranceViewModel
                    (
                        new Filters.SaturationVibrance(parent, filter, document)
                    );
                case FilterTypes.Sharpening:
                    return new VMSharpening
                    (
                        new FMSharpening(parent, filter, document)
                    );
                case FilterTypes.SoftFocus:
                    return new VMSoftFocus
                    (
                        new FMSoftFocus(parent, filter, document)
                    );
                case FilterTypes.SoftGlow:
                    return new VMSoftGlow
                    (
                        new FMSoftGlow(parent, filter, document)
                    );
                case FilterTypes.SplitColorWarmth:
                    return new VMSplitColorWarmth
                    (
                        new FMSplitColorWarmth(parent, filter, document)
                    );
                case FilterTypes.SplitToning:
                    return new VMSplitToning
                    (
                        new FMSplitToning(parent, filter, document)
                    );
                case FilterTypes.Structure:
                    return new VMStructure
                    (
                        new FMStructure(parent, filter, document)
                    );
                case FilterTypes.TextureOverlay:
                    return new VMTextureOverlay
                    (
                        new FMTextureOverlay(parent, filter, document)
                    );
                case FilterTypes.Tone:
                    return new VMTone
                    (
                        new FMTone(parent, filter, document)
                    );
                case FilterTypes.TopBottomLighting:
                    return new VMTopBottomLighting
                    (
                        new FMTopBottomLighting(parent, filter, document)
                    );
                case FilterTypes.Vignette:
                    return new VMVignette
                    (
                        new FMVignette(parent, filter, document)
                    );
                // Mixes forms: the view model comes through the VM alias and the model through the
                // Filters. prefix, as no FM alias exists for this model.
                case FilterTypes.LensCorrection:
                    return new VMLensCorrection
                    (
                        new Filters.LensCorrection(parent, filter, document)
                    );
                case FilterTypes.LensVignette:
                    return new VMLensVignette
                    (
                        new FMLensVignette(parent, filter, document)
                    );
                // From here on, most view models use bare names from the imported
                // Luminar.Filters.ViewModels.Filters namespace, and most models use the Filters.
                // prefix.
                case FilterTypes.HdrToneLayer:
                    return new HDRToneLayerViewModel
                    (
                        new Filters.HDRToneLayer(parent, filter, document)
                    );
                case FilterTypes.ColorFilter:
                    return new ColorFilterViewModel
                    (
                        new Filters.ColorFilter(parent, filter, document)
                    );
                // StructureNewFilter maps to its own StructureNew model and view model aliases,
                // separate from the Structure case above.
                case FilterTypes.StructureNewFilter:
                    return new VMStructureNew
                    (
                        new FMStructureNew(parent, filter, document)
                    );
                // StructureLayerFilter builds a StructureLayer model wrapped in
                // StructureLayerViewModel.
                case FilterTypes.StructureLayerFilter:
                    return new StructureLayerViewModel
                    (
                        new Filters.StructureLayer(parent, filter, document)
                    );
                case FilterTypes.LUTMappingEffect:
                    return new LUTMappingEffectViewModel
                    (
                        new Filters.LUTMappingEffect(parent, filter, document)
                    );
                case FilterTypes.QuickDenoise:
                    return new QuickDenoiseViewModel
                    (
                        new Filters.QuickDenoise(parent, filter, document)
                    );
                // This is the same pair that the Definition case builds, here written with a bare
                // view model name and the Filters. prefix.
                case FilterTypes.DetailsEnhancer:
                    return new DetailsEnhancerViewModel
                    (
                        new Filters.DetailsEnhancer(parent, filter, document)
                    );
                case FilterTypes.DodgeBurn:
                    return new VMDodgeBurn
                    (
                        new FMDodgeBurn(parent, filter, document)
                    );
                case FilterTypes.HDRBasic:
                    return new HDRBasicViewModel
                    (
                        new Filters.HDRBasic(parent, filter, document)
                    );
                // HDRComposite builds exactly the HDRBasic pair, so both enum values share one
                // model type and one view model type, with new instances on each call.
                case FilterTypes.HDRComposite:
                    return new HDRBasicViewModel
                    (
                        new Filters.HDRBasic(parent, filter, document)
                    );
                case FilterTypes.Develop:
                    return new DevelopViewModel
                    (
                        new Filters.Develop(parent, filter, document)
                    );
                case FilterTypes.Denoise:
                    return new DenoiseViewModel
                    (
                        new Filters.Denoise(parent, filter, document)
                    );
                case FilterTypes.BrillianceWarmth:
                    return new BrillianceWarmthViewModel
                    (
                        new Filters.BrillianceWarmth(parent, filter, document)
                    );
                case FilterTypes.HueShift:
                    return new HueShiftViewModel
                    (
                        new Filters.HueShift(parent, filter, document)
                    );
                case FilterTypes.SunLightRays:
                    return new SunLightRaysViewModel
                    (
                        new Filters.SunLightRays(parent, filter, document)
                    );
                case FilterTypes.MatteLook:
                    return new VMMatteLook
                    (
                        new FMMatteLook(parent, filter, document)
                    );
                case FilterTypes.BlacksWhites:
                    return new BlacksWhitesViewModel
                    (
                        new Filters.BlacksWhites(parent, filter, document)
                    );
                case FilterTypes.SkyEnhancer:
                    return new VMSkyEnhancer
                    (
                        new FMSkyEnhancer(parent, filter, document)
                    );
            }
            // Reached only by enum values with no case above. The exception carries no message, so
            // the failing FilterType does not appear in it.
            throw new System.NotImplementedException();
        }
    }
}
