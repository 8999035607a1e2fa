namespace Luminar.DAM.Core.Enums
{
    /// <summary>
    /// The span of a calendar node: a year, a month or a day.
    /// </summary>
    public enum CalendarNodeModelType
    {
        Year,
        Month,
        Day
    }
}
