/*
 * Code-behind that loads the control's markup and adds one bindable double dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Views
{
    public partial class GlareEffectControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so its default is 0.0 and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty InitialTransformXProperty =
           DependencyProperty.Register(nameof(InitialTransformX), typeof(double), typeof(GlareEffectControl));

        public double InitialTransformX
        {
            get { return (double)GetValue(InitialTransformXProperty); }
            set { SetValue(InitialTransformXProperty, value); }
        }

        public GlareEffectControl()
        {
            InitializeComponent();
        }
    }
}
