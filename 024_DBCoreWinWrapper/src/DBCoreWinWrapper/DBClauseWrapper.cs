namespace DBCoreWinWrapper
{
    /// <summary>
    /// A condition of a select on one column of the catalogue, as an image's user attributes give it (GetClause, SelectMin, SelectMax).
    /// </summary>
    public class DBClauseWrapper
    {
        public enum ClauseKind
        {
            Equal,
            Min,
            Max,
        }

        public DBClauseWrapper(UserAttributeColumnNameEnum column, ClauseKind kind, long? value)
        {
            Column = column;
            Kind = kind;
            Value = value;
        }

        public UserAttributeColumnNameEnum Column { get; }

        public ClauseKind Kind { get; }

        /// <summary>
        /// The value compared with; none for Min and Max.
        /// </summary>
        public long? Value { get; }
    }
}
