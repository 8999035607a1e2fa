namespace Common.Core.Interfaces.Instruments
{
    /// <summary>
    /// The tool that is open now; null when none is.
    /// </summary>
    public interface ICurrentInstrumentStorage
    {
        IInstrumentModel CurrentInstrument { get; }
    }
}
