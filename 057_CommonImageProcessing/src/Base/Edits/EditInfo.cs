using System.Collections.Generic;

namespace Common.ImageProcessing.Base.Edits
{
    /// <summary>
    /// Represents the structure containing the basic information about the edit
    /// </summary>
    public readonly struct EditInfo
    {
        /// <summary>
        /// Identifier used for edit ids in layer calls such as SetCurrentEdit and
        /// GetEditParameters.
        /// </summary>
        public string ID { get; }
        /// <summary>
        /// Name of the tool, that uses the current edit
        /// </summary>
        public string Name { get; }
        public bool IsCurrent { get; }
        public bool IsReseted { get; }
        /// <summary>
        /// User friendly names and abbreviations mapping
        /// </summary>
        public List<PrettyName> PrettyNames { get; }
        public bool HasMask { get; }
        public bool IsLocked { get; }
        /// <summary>
        /// Stores the list reference as given, so the struct being readonly does not make
        /// PrettyNames immutable.
        /// </summary>
        public EditInfo(string id, string name, bool isCurrent, bool isReseted, List<PrettyName> prettyNames, bool hasMask, bool isLocked)
        {
            ID = id;
            Name = name;
            IsCurrent = isCurrent;
            IsReseted = isReseted;
            PrettyNames = prettyNames;
            HasMask = hasMask;
            IsLocked = isLocked;
        }

    }
}
