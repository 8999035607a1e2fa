namespace Luminar.Core.Interfaces.Tutorial
{
    /// <summary>
    /// What the guided tutorial's last steps do in the editor: save the edits as a preset and
    /// switch on the before/after compare.
    /// </summary>
    public interface IGuidedTutorialFeedbackActions
    {
        bool CanSaveAsPreset();

        void SaveAsPreset(string name);

        void EnableBeforeAfterCompare();
    }
}
