/*
 * Represents one item as a card whose DataContext is that item. It switches between entry and exit
 * visual states and reports its remove button through the Removing event, so the owner decides
 * what happens. SetPosition places the card horizontally and picks the visual state from the sign
 * of the offset.
 */
using Luminar.DAM.Core.Extensions.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Luminar5.UI.Views.RightPanel.Library.PhotoRestoration
{
    /// <summary>
    /// Interaction logic for PhotoRestorationItemControl.xaml
    /// </summary>
    public partial class PhotoRestorationItemControl : UserControl
    {
        /// <summary>
        /// Raised with this card when the remove button is clicked; the card does not remove
        /// itself.
        /// </summary>
        public event Action<PhotoRestorationItemControl> Removing;

        public IExtensionItem Model { get; }

        public bool IsLeftHidden { get; private set; }
        public bool IsRightHidden { get; private set; }

        public PhotoRestorationItemControl(IExtensionItem model)
        {
            Model = model;
            DataContext = model;
            // Both flags start true and change only when SetPosition runs.
            IsLeftHidden = true;
            IsRightHidden = true;
            InitializeComponent();
        }

        internal void SetPosition(double offset)
        {
            // Passing null drops any running X animation so the local value assigned next takes
            // effect.
            Translate.BeginAnimation(TranslateTransform.XProperty, null);
            Translate.X = offset;
            TryExit(offset);
        }

        internal void GoToEnterPumpy()
        {
            VisualStateManager.GoToElementState(this, nameof(EnterPumpyState), false);
        }

        private void GoToEnter()
        {
            VisualStateManager.GoToElementState(this, nameof(EnterState), false);
        }

        internal void GoToExit()
        {
            VisualStateManager.GoToElementState(this, nameof(ExitState), false);
        }

        /// <summary>
        /// The card passes through EnterState, and goes on to ExitState only when the offset moves
        /// it off its slot.
        /// </summary>
        private void TryExit(double translateTo)
        {
            // An offset of -20 hides the card on the left, 15 hides it on the right, and 0 clears
            // both flags, so only the enter state is kept.
            IsLeftHidden = translateTo < 0;
            IsRightHidden = translateTo > 0;
            GoToEnter();
            if (IsLeftHidden || IsRightHidden)
                GoToExit();
        }

        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            Removing?.Invoke(this);
        }
    }
}
