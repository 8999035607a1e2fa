using System.Windows;
using Common.ImageProcessing.Primitives;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// A generative expand history entry: the stored processor state, the expand margins, the
    /// generated size and the prompt.
    /// </summary>
    public class GenExpandHistoryInfo
    {
        public GenExpandHistoryInfo(string stateId, Thickness expand, IntSize size, string prompt)
        {
            StateId = stateId;
            Expand = expand;
            Size = size;
            Prompt = prompt;
        }

        public string StateId { get; }

        public Thickness Expand { get; }

        public IntSize Size { get; }

        public string Prompt { get; }
    }
}
