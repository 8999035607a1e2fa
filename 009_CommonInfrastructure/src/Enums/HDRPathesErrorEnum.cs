namespace Common.Infrastructure.Enums
{
    public enum HDRPathesErrorEnum
    {
        /// <summary>
        /// Only Ok is zero, so any nonzero value means the paths were rejected.
        /// </summary>
        Ok = 0,
        NoFilesToOpen = 1,
        Permission3Images = 2,
        PermissionNoRaw = 3,
        NotRecognizedFileFormat = 4,

        //internal errors
        DifferentExtensions,
        DifferentSize,
        DifferentOrientation,
        DifferentDepth,

        /// <summary>
        /// The same errors under the names the editor core uses; Unknown is the state before a
        /// check.
        /// </summary>
        Unknown = -1,
        BracketsLimited = Permission3Images,
        RawLimit = PermissionNoRaw,
        UnknownFileType = NotRecognizedFileFormat,
        ImagesDifferentExtentions = DifferentExtensions,
        ImagesDifferentSize = DifferentSize,
        ImagesDifferentOrientation = DifferentOrientation,
        ImagesDifferentBitsPerChannel = DifferentDepth,
    }
}
