namespace Common.Infrastructure.Enums
{
    public enum OptionalDataTypes
    {
        /// <summary>
        /// Explicit values keep each kind's id fixed if members are reordered.
        /// </summary>
        None = 0,
        ArrayReal = 1,
        Image = 2,
        ArrayParameter = 3,
        String = 4,
        NamedString = 5
    }
}
