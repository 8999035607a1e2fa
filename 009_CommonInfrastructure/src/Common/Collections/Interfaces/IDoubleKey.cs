namespace Common.Infrastructure.Common.Collections.Interfaces
{
    /// <summary>
    /// An item found by a key of two parts.
    /// </summary>
    public interface IDoubleKey<TFirst, TSecond>
    {
        (TFirst, TSecond) Key { get; }
    }
}
