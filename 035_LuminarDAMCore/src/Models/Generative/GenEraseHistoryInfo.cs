namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// A generative erase history entry: the stored mask, the stored processor state and whether a
    /// mask is drawn.
    /// </summary>
    public class GenEraseHistoryInfo
    {
        public GenEraseHistoryInfo(string maskId, string stateId, bool maskExists)
        {
            MaskId = maskId;
            StateId = stateId;
            MaskExists = maskExists;
        }

        public string MaskId { get; }

        public string StateId { get; }

        public bool MaskExists { get; }
    }
}
