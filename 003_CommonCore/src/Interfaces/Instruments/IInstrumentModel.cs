namespace Common.Core.Interfaces.Instruments
{
    /// <summary>
    /// The model of an editing tool.
    /// </summary>
    public interface IInstrumentModel
    {
        /// <summary>
        /// Readies the tool's edit for drawing its mask.
        /// </summary>
        void PrepareModelForEditMask();
    }
}
