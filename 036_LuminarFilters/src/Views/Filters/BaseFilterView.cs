/*
 * Base user control for filter views. The instrument constructor stores the instrument as both
 * DataContext and Data, while the parameterless one leaves Data null. Freeze snapshots the
 * laid-out content into a bitmap, paints that as the background and hides the live content, so the
 * view looks the same without drawing it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.Interfaces;

namespace Luminar.Filters.Views.Filters
{
    public abstract class BaseFilterView : UserControl, IFilterView
    {
        public IInstrument Data { get; }

        protected BaseFilterView()
        {
        }

        protected BaseFilterView(IInstrument dataContext)
        {
            DataContext = dataContext;
            Data = dataContext;
        }

        public virtual void Freeze()
        {
            int width = (int)RenderSize.Width;
            int height = (int)RenderSize.Height;

            // Zero-size layouts are skipped, and sizes are truncated to whole pixels, so a width
            // of 99.7 becomes 99.
            if (Content is FrameworkElement content &&
                width > 0 && height > 0)
            {
                RenderTargetBitmap res = new RenderTargetBitmap(width, height, 96, 96, global::System.Windows.Media.PixelFormats.Pbgra32);
                res.Render(content);

                Background = new ImageBrush(res);
                content.Visibility = global::System.Windows.Visibility.Hidden;
            }
        }
    }
}
