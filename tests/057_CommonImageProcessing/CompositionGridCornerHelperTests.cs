/*
 * Checks the static corner helper for composition grids: picking a corner from a rule and its
 * grid, flipping a corner on either axis, turning it counterclockwise by an angle, and finding the
 * axes on which two corners differ.
 */
using Common.ImageProcessing.Primitives;
using Xunit;

namespace Tests.CommonImageProcessing
{
    public class CompositionGridCornerHelperTests
    {
        [Fact]
        public void FromRule_GivesTheCornerOnlyForRulesOfTheirOwnGoldenGrid()
        {
            // A golden rule gives its corner only on the grid of its own family; a spiral rule on
            // the triangle grid, or the thirds rule, gives None.
            Assert.Equal(CompositionGridCornerEnum.BottomRight, CompositionGridCornerHelper.FromRule(CompositionRuleEnum.GoldenSpiralBottomRight, CompositionGridEnum.GoldenSpiral));
            Assert.Equal(CompositionGridCornerEnum.BottomLeft, CompositionGridCornerHelper.FromRule(CompositionRuleEnum.GoldenTriangleBottomLeft, CompositionGridEnum.GoldenTriangle));
            Assert.Equal(CompositionGridCornerEnum.None, CompositionGridCornerHelper.FromRule(CompositionRuleEnum.GoldenSpiralTopLeft, CompositionGridEnum.GoldenTriangle));
            Assert.Equal(CompositionGridCornerEnum.None, CompositionGridCornerHelper.FromRule(CompositionRuleEnum.Thirds, CompositionGridEnum.RuleOfThirds));
        }

        [Fact]
        public void Flip_TogglesOneAxisPerFlag_AndLeavesNoneAlone()
        {
            // The first flag flips left and right, the second top and bottom, so TopLeft with both
            // flags becomes BottomRight; None stays None.
            Assert.Equal(CompositionGridCornerEnum.TopRight, CompositionGridCornerHelper.Flip(CompositionGridCornerEnum.TopLeft, true, false));
            Assert.Equal(CompositionGridCornerEnum.BottomRight, CompositionGridCornerHelper.Flip(CompositionGridCornerEnum.TopLeft, true, true));
            Assert.Equal(CompositionGridCornerEnum.None, CompositionGridCornerHelper.Flip(CompositionGridCornerEnum.None, true, true));
        }

        /// <summary>
        /// Worked through from TopLeft: 90 gives BottomLeft and -90 gives TopRight. 135 counts as
        /// one quarter turn, with the extra 45 dropped. 450 equals 360 plus 90, and 360 brings the
        /// corner back to TopLeft.
        /// </summary>
        [Theory]
        [InlineData(90, CompositionGridCornerEnum.BottomLeft)]
        [InlineData(-90, CompositionGridCornerEnum.TopRight)]
        [InlineData(135, CompositionGridCornerEnum.BottomLeft)]
        [InlineData(450, CompositionGridCornerEnum.BottomLeft)]
        [InlineData(360, CompositionGridCornerEnum.TopLeft)]
        public void RotateCounterClockwise_TurnsWholeQuarterTurns(int angle, CompositionGridCornerEnum expected)
        {
            Assert.Equal(expected, CompositionGridCornerHelper.RotateCounterClockwise(CompositionGridCornerEnum.TopLeft, angle));
        }

        [Fact]
        public void GetMirror_FlagsTheAxesOnWhichTheCornersDiffer()
        {
            // The pair is (horizontal, vertical): TopLeft and BottomLeft differ only vertically,
            // TopRight and BottomLeft differ on both axes, and None flags no axis.
            Assert.Equal((false, true), CompositionGridCornerHelper.GetMirror(CompositionGridCornerEnum.TopLeft, CompositionGridCornerEnum.BottomLeft));
            Assert.Equal((true, true), CompositionGridCornerHelper.GetMirror(CompositionGridCornerEnum.TopRight, CompositionGridCornerEnum.BottomLeft));
            Assert.Equal((false, false), CompositionGridCornerHelper.GetMirror(CompositionGridCornerEnum.None, CompositionGridCornerEnum.BottomLeft));
        }
    }
}
