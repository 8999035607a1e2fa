/*
 * Event data for an added preset, pairing the model with an integer Position supplied by whoever
 * raises it.
 */
using Common.PresetsList.Models;

namespace Common.PresetsList.PresetListEventArgs
{
    public class AddedPresetEventArgs: PresetEventArgs
    {
        public int Position { get; private set; }

        public AddedPresetEventArgs(PresetItemModel model, int position) : base(model)
        {
            Position = position;
        }
    }
}
