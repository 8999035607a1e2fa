/*
 * Prism event carrying a PresetInfo; it adds nothing to PubSubEvent.
 */
using Common.ImageProcessing.Base.Edits;
using Prism.Events;

namespace Common.Infrastructure.Events.UndoRedoEvents
{
    public class PresetUndoRedoExecute : PubSubEvent<PresetInfo>
    {
    }
}
