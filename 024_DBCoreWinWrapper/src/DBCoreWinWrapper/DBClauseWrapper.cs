namespace DBCoreWinWrapper
{
    /// <summary>
    /// A condition of a select on one column of the catalogue, as an image's user attributes give it (GetClause, SelectMin, SelectMax).
    /// </summary>
    public class DBClauseWrapper
    {
    }
}
