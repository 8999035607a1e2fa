/*
 * Event data pairing a preset model with an amount value, set once at construction and read-only
 * afterwards.
 */
using Common.PresetsList.Models;

namespace Common.PresetsList.PresetListEventArgs
{
    public class AmountPresetEventAgrs : PresetEventArgs
    {
        public double Amount { get; private set; }

        public AmountPresetEventAgrs(PresetItemModel model, double amount) : base(model)
        {
            Amount = amount;
        }
    }
}
