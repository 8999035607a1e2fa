/*
 * Converts one state, or the change from one state to another, into a CreatedImageState against a
 * base image; either call may return null.
 */
using System.Collections.Generic;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IStateHandler
{
    CreatedImageState? ConvertToUniversal(StateSettings stateSettings, string baseImage, IEnumerable<string> lockedTools);

    CreatedImageState? ConvertToUniversalFromState(StateSettings fromState, StateSettings toState, string baseImage, IEnumerable<string> lockedTools);
}
