/*
 * Exercises two shared helpers: the MaskModesManager singleton, which remembers the last mask mode
 * and navigates through the NavigationManager singleton, and EnumHelper, which reads an enum's
 * values. Both managers are process-wide, so state left by one test is seen by the next; the
 * navigation test therefore sets every module it relies on before asserting.
 */
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Xunit;

namespace Tests.CommonInfrastructure
{
    public class MaskModesManagerTests
    {
        [Fact]
        public void NavigateToMode_RemembersMaskModesOnly_AndNavigatesBackToTheLastOne()
        {
            var manager = MaskModesManager.Instance;

            manager.NavigateToMode(NavigationToViewEnum.RadialMask);
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.RadialMask));

            // Not a mask mode: neither stored nor navigated to.
            manager.NavigateToMode(NavigationToViewEnum.Crop);
            Assert.Equal(NavigationToViewEnum.RadialMask, manager.GetAcualMode());
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.RadialMask));

            // Moving to Crop directly, not through the mask manager, leaves RadialMask as the
            // remembered mode, so returning to it is a real navigation that records Crop as the
            // previous module.
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);
            manager.NavigateToActualMode();

            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.RadialMask));
            Assert.Equal(NavigationToViewEnum.Crop, NavigationManager.Instance.GetPreviousModule());
        }

        [Fact]
        public void SetLuminocityMask_PublishesTheLayerId()
        {
            uint received = 0;
            // received stays 0 when nothing arrives, which the expected 42 tells apart.
            var token = EventInstance.EventAggregator.GetEvent<CreateLuminosityMaskEvent>().Subscribe(id => received = id, true);

            MaskModesManager.Instance.SetLuminocityMask(42);

            EventInstance.EventAggregator.GetEvent<CreateLuminosityMaskEvent>().Unsubscribe(token);
            Assert.Equal(42u, received);
        }
    }

    public class EnumHelperTests
    {
        /// <summary>
        /// Declared as High, Low, Middle but valued 9, 1, 5, so the test can tell value order from
        /// declaration order.
        /// </summary>
        private enum Unordered
        {
            High = 9,
            Low = 1,
            Middle = 5
        }

        [Fact]
        public void FirstAndLastFollowTheValueOrder_MaxComparesValues()
        {
            // First and last follow the sorted values, Low at 1 and High at 9, not the first and
            // last names written.
            Assert.Equal(Unordered.Low, EnumHelper<Unordered>.GetFirst());
            Assert.Equal(Unordered.High, EnumHelper<Unordered>.GetLast());
            Assert.Equal(Unordered.High, EnumHelper<Unordered>.GetMax());
            Assert.Equal(3, System.Linq.Enumerable.Count(EnumHelper<Unordered>.GetValues()));
        }
    }
}
