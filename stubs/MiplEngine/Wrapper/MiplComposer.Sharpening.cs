// Stand-in for the engine wrapper's composer (see MiplComposer.cs): an export with sharpening
// renders as any export does; the stand-in engine sharpens nothing, as it renders no effect.
using System.Threading;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    public sealed partial class MiplComposer
    {
        public override void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, CancellationTokenSource tokenSource, SharpenTypes sharpenType) =>
            GenerateDataForExport(size, saveTransparency, collectPerformanceLog, tokenSource);
    }
}
