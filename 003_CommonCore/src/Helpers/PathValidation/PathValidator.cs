/*
 * ValidatePath returns true together with the path to write, or false to skip, and a path with no
 * existing file passes unchanged. For an existing file, a stored answer is used in place of the
 * dialog. An answer is stored only when CanApplyToAll is set and the answer carries ApplyToAll,
 * and ResetToDefault clears it.
 */
using System.IO;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;

namespace Common.Core.Helpers.PathValidation
{
    /// <summary>
    /// Asks the user what to do when the file to write already exists: overwrite it, keep both (the
    /// new file gets a free numbered name) or skip it. An answer for all is kept until reset.
    /// </summary>
    public class PathValidator : IPathValidator
    {
        private readonly IDialogCreator _dialogCreator;
        private FileOverwriteEnum? _answerForAll;

        public PathValidator(IDialogCreator dialogCreator)
        {
            _dialogCreator = dialogCreator;
        }

        public bool CanApplyToAll { get; set; }

        public virtual bool ValidatePath(string path, out string validPath, bool isPluginMode)
        {
            validPath = path;
            if (!File.Exists(path))
            {
                return true;
            }

            var answer = _answerForAll ?? _dialogCreator.FileOverwriteDialog.ShowDialog(Path.GetFileName(path), CanApplyToAll);
            // Answers are flags, so one value can hold ApplyToAll together with Overwrite or
            // NotOverwrite.
            if (CanApplyToAll && answer.HasFlag(FileOverwriteEnum.ApplyToAll))
            {
                _answerForAll = answer;
            }

            if (answer.HasFlag(FileOverwriteEnum.Overwrite))
            {
                return true;
            }
            // Overwrite is tested first, so an answer holding both flags overwrites.
            if (answer.HasFlag(FileOverwriteEnum.NotOverwrite))
            {
                validPath = GetFreePath(path);
                return true;
            }
            return false;
        }

        public void ResetToDefault()
        {
            _answerForAll = null;
        }

        private static string GetFreePath(string path)
        {
            var directory = Path.GetDirectoryName(path) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);
            var candidate = path;
            // Tries name (1), name (2) and onward until no file exists. With report.jpg and report
            // (1).jpg present, the result is report (2).jpg.
            for (var i = 1; File.Exists(candidate); i++)
            {
                candidate = Path.Combine(directory, $"{name} ({i}){extension}");
            }
            return candidate;
        }
    }
}
