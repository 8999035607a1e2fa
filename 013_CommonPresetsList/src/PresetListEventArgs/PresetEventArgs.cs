/*
 * Base event data holding only the preset model; it does not derive from EventArgs.
 */
using Common.PresetsList.Models;

namespace Common.PresetsList.PresetListEventArgs
{
    public class PresetEventArgs
    {
        public PresetItemModel Model { get; private set; }

        public PresetEventArgs(PresetItemModel model)
            => Model = model;
    }
}
