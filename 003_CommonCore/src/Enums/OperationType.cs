namespace Common.Core.Enums
{
    /// <summary>
    /// What a revertible operation does to its target: changes it, or creates something.
    /// </summary>
    public enum OperationType
    {
        Change,
        Create
    }
}
