/*
 * Supplies the icon properties that IconToggleButtonModel requires, giving every instance the same
 * fixed icon string and a size of 16 by 20. All three are get-only, so they are assigned once in
 * the constructor, after the base constructor has run.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

public class AutoVerticalAlignmentModel : IconToggleButtonModel
{
    public override string IconData { get; }
    
    public override double IconWidth { get; }
    
    public override double IconHeight { get; }

    public AutoVerticalAlignmentModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
        // Each literal ends with a space, which keeps the last number of one piece apart from the
        // first number of the next once they are joined.
        IconData = "M0.558594 13.5791C0.243652 14.8755 0.888184 15.6958 2.30176 15.6958H7.3042V17.8564C7.3042 18.3032 " +
                   "7.58984 18.5742 8.00732 18.5742C8.40283 18.5742 8.6958 18.3032 8.6958 17.8564V15.6958H13.6909C15.1045 15.6958 " +
                   "15.749 14.8755 15.4414 13.5791L13.4785 5.46387C13.2002 4.27734 12.5264 3.64014 11.2666 3.64014H8.6958V1.47949C8.6958 " +
                   "1.04004 8.40283 0.761719 8.00732 0.761719C7.58984 0.761719 7.3042 1.04004 7.3042 1.47949V3.64014H4.72607C3.46631 3.64014 " +
                   "2.79248 4.27734 2.51416 5.46387L0.558594 13.5791ZM1.96484 13.5278L3.8252 5.70557C3.94238 5.23682 4.2207 5.00244 " +
                   "4.72607 5.00244H7.3042V14.3262H2.55078C2.08203 14.3262 1.84766 14.0112 1.96484 13.5278ZM11.2666 5.00244C11.772 5.00244 " +
                   "12.0576 5.23682 12.1675 5.70557L14.0278 13.5278C14.145 14.0112 13.9106 14.3262 13.4419 14.3262H8.6958V5.00244H11.2666Z";
        IconWidth = 16;
        IconHeight = 20;
    }
}
