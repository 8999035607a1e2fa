/*
 * Checks whether a state or a preset uses any of the given locked tools; the state check can skip
 * edits already locked.
 */
using System.Collections.Generic;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface ILockedPaidToolsHandler
{
    bool StateContainsLockedPaidTools(StateSettings stateSettings, IEnumerable<string> lockedTools, bool skipAlreadyLockedEdits);

    bool PresetContainsLockedPaidTools(PresetSettings presetSettings, IEnumerable<string> lockedTools);
}
