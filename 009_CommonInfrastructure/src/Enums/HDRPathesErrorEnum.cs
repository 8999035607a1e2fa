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
    }
}
