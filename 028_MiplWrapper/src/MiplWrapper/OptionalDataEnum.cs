namespace MiplWrapper
{
    /// <summary>
    /// Kind of the optional data an effect parameter carries; Empty when it carries none.
    /// </summary>
    public enum OptionalDataEnum
    {
        Empty,
        ArrayReal,
        String,
        ArrayParameter,
    }
}
