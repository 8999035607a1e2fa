namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Where an image's stored edit state is found; the composer loads from it and the state handlers convert it.
/// </summary>
public class StateSettings
{
    public StateSettings(string directory, string stateFile)
    {
        Directory = directory;
        StateFile = stateFile;
    }

    /// <summary>
    /// The folder that holds the state file.
    /// </summary>
    public string Directory { get; }

    /// <summary>
    /// The state file's name in that folder; empty when the image has no state.
    /// </summary>
    public string StateFile { get; }
}
