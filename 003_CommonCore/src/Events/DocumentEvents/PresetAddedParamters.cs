using Common.Core.Interfaces.Filters;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The preset that was saved.
    /// </summary>
    public class PresetAddedParamters
    {
        public PresetAddedParamters(IFiltersGroupDTO preset)
        {
            Preset = preset;
        }

        public IFiltersGroupDTO Preset { get; }
    }
}
