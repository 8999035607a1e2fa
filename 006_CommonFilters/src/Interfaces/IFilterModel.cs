using Common.Core.Interfaces.Filters;
using MiplWrapper;

namespace Common.Filters.Interfaces
{
    /// <summary>
    /// The filter that owns an effect: it shows an effect's value on the image while a control
    /// moves, and stores it (with its history step, unless asked not to) when the control is let go.
    /// </summary>
    public interface IFilterModel
    {
        string NameOriginal { get; }

        void PreviewEffectParameter(IEffectDTO effect, double value, OverlayPixelsTypeEnum pixelsType);

        void SetEffectParameter(IEffectDTO effect, double value, double oldValue, bool saveToHistory, bool clearCache);

        void PreviewSetOptionalData(IEffectDTO effect, object optionalData);

        void SetOptionalDataEffect(IEffectDTO effect, object oldOptionalData, bool saveToHistory);

        void SetOptionalDataInfoEffect(IEffectDTO effect);
    }
}
