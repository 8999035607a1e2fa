using System;

namespace Common.Infrastructure.Common.Web
{
    /// <summary>
    /// A span of time in whole seconds, as web services give it.
    /// </summary>
    public readonly struct Seconds
    {
        public Seconds(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public TimeSpan ToTimeSpan() => TimeSpan.FromSeconds(Value);
    }
}
