using Common.Core.Interfaces;

namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A layer whose filters' strength changed, and the new strength from 0 to 1.
    /// </summary>
    public class FiltersAmountChangedParameters
    {
        public FiltersAmountChangedParameters(ILayer layer, double amount)
        {
            Layer = layer;
            Amount = amount;
        }

        public ILayer Layer { get; }

        public double Amount { get; }
    }
}
