/*
 * Exposes the selected bokeh shape both as an index and as the matching image for display. Setting
 * SelectedIndex raises change notifications for both properties and, unless IsExternalUpdate is
 * set, the ShapeChanged event. The six shape bitmaps are loaded from pack resource URIs in the
 * Luminar.Filters assembly into static fields.
 */
using System;
using System.Windows.Media.Imaging;
using Common.Infrastructure.ImageProcessing;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels
{
    public class VisualSwitcherViewModel : BaseFilterItem
    {
        private int _selectedIndex;
        private double _amount;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                SetProperty(ref _selectedIndex, value);
                // CurrentImage is derived from SelectedIndex, so it is announced after every set,
                // changed or not.
                RaisePropertyChanged(nameof(CurrentImage));
                // With IsExternalUpdate true the index and image still update but ShapeChanged is
                // not raised; otherwise it fires on every set, even one with the same value.
                if (!IsExternalUpdate)
                {
                    ShapeChanged?.Invoke();
                }
            }
        }

        public double Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public event Action ShapeChanged;

        public bool IsExternalUpdate { get; set; }


        private static BitmapImage _ringImage;
        private static BitmapImage _circleImage;
        private static BitmapImage _ovalImage;
        private static BitmapImage _hexImage;
        private static BitmapImage _heartImage;
        private static BitmapImage _starImage;

        public System.Windows.Media.ImageSource CurrentImage
        {
            get
            {
                // Indexes 0 to 5 map to ring, circle, oval, hex, heart and star; any other index
                // gives no image.
                switch (SelectedIndex)
                {
                    case 0: return _ringImage;
                    case 1: return _circleImage;
                    case 2: return _ovalImage;
                    case 3: return _hexImage;
                    case 4: return _heartImage;
                    case 5: return _starImage;
                    default: return null;
                }
            }
        }

        public VisualSwitcherViewModel(FilterModel filterModel, IImageComposerStorage composerStorage)
        {
            // Each new instance runs the static Init, replacing the bitmaps shared by all
            // instances with newly loaded ones.
            Init();
        }

        private static void Init()
        {
            _ringImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.Filters;component/Resources/ring_bokeh.png"));
            _circleImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.Filters;component/Resources/circle_bokeh.png"));
            _ovalImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.Filters;component/Resources/oval_bokeh.png"));
            _hexImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.Filters;component/Resources/hex_bokeh.png"));
            _heartImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.Filters;component/Resources/heart_bokeh.png"));
            _starImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.Filters;component/Resources/star_bokeh.png"));
        }

    }
}
