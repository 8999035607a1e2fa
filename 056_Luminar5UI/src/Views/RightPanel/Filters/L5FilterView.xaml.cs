using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common.UI.Controls;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.RightPanel.ViewModels;
using Luminar.RightPanel.ViewModels.TabsContent;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.Views.Filters;

namespace Luminar5.UI.Views.RightPanel.Filters
{
    /// <summary>
    /// Логика взаимодействия для L5FilterView.xaml
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Data.DebugDisplay}")]
    public partial class L5FilterView : BaseFilterView
    {
        #region Estructors

        public L5FilterView()
            : base()
        {
            InitializeComponent();

            // The view starts in the enter state without a transition.
            VisualStateManager.GoToElementState(this, nameof(EnterState), false);
        }

        public L5FilterView(IInstrument dataContext)
            : base(dataContext)
        {
            InitializeComponent();
          
            VisualStateManager.GoToElementState(this, nameof(EnterState), false);
            FollowCollapsible();
        }
        #endregion

        #region Expand and collapse

        /// <summary>
        /// The expander follows the tool's IsCollapsed, and reports each end of an expand or
        /// collapse back to the tool, which waits for it; a click on the expander asks the tool to
        /// expand or collapse.
        /// </summary>
        private void FollowCollapsible()
        {
            if (!(Data is CollapsibleViewModel tool))
            {
                return;
            }

            FilterWrapButton.IsExpanded = !tool.IsCollapsed;
            tool.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(CollapsibleViewModel.IsCollapsed))
                {
                    Dispatcher.BeginInvoke(new Action(() => OnToolCollapsedChanged(tool)));
                }
            };
            FilterWrapButton.Expanded += (s, e) => { if (e.OriginalSource == FilterWrapButton && tool.IsCollapsed) tool.ExpandStartedCommand.Execute(); };
            FilterWrapButton.Collapsed += (s, e) => { if (e.OriginalSource == FilterWrapButton && !tool.IsCollapsed) tool.CollapseStartedCommand.Execute(); };
        }

        private void OnToolCollapsedChanged(CollapsibleViewModel tool)
        {
            FilterWrapButton.SetCurrentValue(Expander.IsExpandedProperty, !tool.IsCollapsed);
            if (tool.IsCollapsed)
            {
                tool.CollapseFinishedCommand.Execute();
            }
            else
            {
                tool.ExpandFinishedCommand.Execute();
            }
        }

        #endregion

        #region Public methods

        public override void Freeze()
        {
            base.Freeze();

            // The rendered height is pinned before the exit state starts, so the exit begins from
            // a fixed height instead of auto size.
            Height = RenderSize.Height;
            VisualStateManager.GoToElementState(this, nameof(ExitState), false);
        }
        #endregion

        #region Tabs of a tool's settings

        /// <summary>
        /// A tab chosen in a tool's tab group (the neon tool's freeform and object tabs) is reported
        /// to the group, whose index the tab control has already set.
        /// </summary>
        private void OnTabGroupSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == sender && ((FrameworkElement)sender).DataContext is TabGroupViewModel tabGroup)
            {
                tabGroup.TabChangedCommand.Execute();
            }
        }

        #endregion

        #region Animation storyboard

        private void OnEnterStateCompleted(object sender, EventArgs e)
        {
            // NaN restores automatic height once the entry finishes, and then the entry scrolls
            // itself into view.
            Height = double.NaN;
            FilterWrapButton.AutoBringIntoView();
        }

        #endregion

    }
}
