/*
 * Keeps one process-wide record of the last mask tool chosen from brush, linear gradient and
 * radial, and routes navigation back to that tool through the navigation manager's singleton.
 * NavigateToMode stores the mode before it navigates. NavigateToActualMode and GetAcualMode read
 * the stored mode and fall back to Brush until one has been stored. SetLuminocityMask does not
 * navigate: it publishes a Prism event with the layout id, using the aggregator taken from the
 * event container when the single instance is built.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Prism.Events;

namespace Common.Infrastructure.Logics
{
    public class MaskModesManager
    {
        /// <summary>
        /// Lock object for the double-checked creation in Instance; it is static so every caller
        /// locks the same object.
        /// </summary>
        private static object syncRoot = new object();
        private readonly IEventAggregator _eventAggregator;

        private static MaskModesManager _instance;

        /// <summary>
        /// Null until NavigateToMode receives Brush, GradientMask or RadialMask, so only those
        /// three values are ever stored here.
        /// </summary>
        private NavigationToViewEnum? _previusMaskMode;


        /// <summary>
        /// Private, so Instance is the only way to get an object, and the aggregator is read from
        /// the event container once, at first access.
        /// </summary>
        private MaskModesManager()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        public static MaskModesManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The lock stops two threads that both passed the outer null check from each
                    // building an instance; the inner check lets only the first one create it.
                    lock (syncRoot)
                    {
                        if (_instance == null)
                            _instance = new MaskModesManager();
                    }
                }

                return _instance;
            }
        }

        public void NavigateToActualMode()
        {
            if (_previusMaskMode == null)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Brush);
            }
            else
            {
                NavigationManager.Instance.NavigateToModule(_previusMaskMode.Value);
            }
        }

        /// <summary>
        /// Whether the mode is one of the mask modes, the mask tools' views: brush, gradients,
        /// luminosity, colour range, smart selection and the mask actions.
        /// </summary>
        public bool IsMaskMode(NavigationToViewEnum mode) =>
            mode == NavigationToViewEnum.Brush || mode == NavigationToViewEnum.GradientMask || mode == NavigationToViewEnum.RadialMask
            || mode is NavigationToViewEnum.LuminosityMask or NavigationToViewEnum.ColorSelection or NavigationToViewEnum.SmartObjectMaskingSettingsView
                or NavigationToViewEnum.MaskActions or NavigationToViewEnum.MaskingSettings;

        /// <summary>
        /// Values outside the three cases fall through the switch, changing nothing and not
        /// navigating; for example NavigateToMode(LuminosityMask) does nothing, even though
        /// IsMaskMode accepts that value.
        /// </summary>
        public void NavigateToMode(NavigationToViewEnum navigationToViewEnum)
        {
            switch (navigationToViewEnum)
            {
                case NavigationToViewEnum.Brush:
                    _previusMaskMode = NavigationToViewEnum.Brush;
                    NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Brush);
                    break;
                case NavigationToViewEnum.GradientMask:
                    _previusMaskMode = NavigationToViewEnum.GradientMask;
                    NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.GradientMask);
                    break;
                case NavigationToViewEnum.RadialMask:
                    _previusMaskMode = NavigationToViewEnum.RadialMask;
                    NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.RadialMask);
                    break;
            }
        }

        /// <summary>
        /// Only publishes the layout id to subscribers and leaves the stored mask mode unchanged.
        /// </summary>
        public void SetLuminocityMask(uint layoutId)
        { 
            _eventAggregator.GetEvent<CreateLuminosityMaskEvent>().Publish(layoutId);
        }

       /// <summary>
       /// Gives the same answer NavigateToActualMode navigates to: Brush when nothing is stored,
       /// otherwise the stored mode.
       /// </summary>
       public NavigationToViewEnum GetAcualMode()
       {
           if (_previusMaskMode == null)
               return NavigationToViewEnum.Brush;
           else
               return _previusMaskMode.Value;
       }
    }
}
