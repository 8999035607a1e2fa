namespace Common.Core.DataModels
{
    /// <summary>
    /// What a filter icon's colour is made from: the two gradient colours of its group, the number
    /// of filters in the group and the filter's place among them.
    /// </summary>
    public class IconColor
    {
        public IconColor(string type, string category, int totalCount, int index)
        {
            UpperColor = type;
            LowerColor = category;
            TotalCount = totalCount;
            Index = index;
        }

        public string UpperColor { get; }

        public string LowerColor { get; }

        public int TotalCount { get; }

        public int Index { get; }
    }
}
