using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels.BaseEffects;

/// <summary>
/// The curves of a tool panel: one curve of points a channel (each kept as the optional data of
/// its effect), drawn over the image's histogram, which follows the histogram manager's generator;
/// reset sets every curve back to its default.
/// </summary>
public class CurvesViewModel : BaseFilterItem, IResettableFilterItem
{
    private readonly IHistogramManager _histogramManager;
    private readonly IEnumerable<OptionalDataModel<List<float>>> _curves;
    private readonly IDispatcher _dispatcher;
    private IImageControl _histogram;

    public CurvesViewModel(IHistogramManager histogramManager,
        IEnumerable<OptionalDataModel<List<float>>> curves,
        IImageComposerStorage composerStorage,
        IDispatcher dispatcher)
    {
        _histogramManager = histogramManager;
        _curves = curves;
        _dispatcher = dispatcher;

        _histogramManager.HistogramGeneratorChanged += OnHistogramGeneratorChanged;
        OnHistogramGeneratorChanged(_histogramManager.HistogramGenerator);
    }

    /// <summary>
    /// The channels' curves that the tool has, in the layout's order.
    /// </summary>
    public IEnumerable<OptionalDataModel<List<float>>> Channels => _curves.WhereNotNull();

    public IImageControl Histogram
    {
        get => _histogram;
        private set => SetProperty(ref _histogram, value);
    }

    public void Reset()
    {
        Channels.ToList().ForEach(curve => curve.Reset());
    }

    private void OnHistogramGeneratorChanged(IHistogramGenerator generator)
    {
        _dispatcher.BeginInvoke(() => Histogram = generator?.CreateHistogram(HistogramEnum.Luma));
    }
}
