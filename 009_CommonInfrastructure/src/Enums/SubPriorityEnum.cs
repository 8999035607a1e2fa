namespace Common.Infrastructure.Enums
{
    public enum SubPriorityEnum
    {
        /// <summary>
        /// Lower value means higher priority; the steps of 200 leave space between levels.
        /// </summary>
        HighPriority = 200,
        NormalPriority = 400,
        LowPriority = 600,

        /// <summary>
        /// The same levels under the names the editor core's task manager uses.
        /// </summary>
        Middle = NormalPriority,
        High = HighPriority,
        Medium = NormalPriority,

        /// <summary>
        /// After the normal work: a preview made again for an image that is not selected.
        /// </summary>
        NormalThird = 500,
        Low = LowPriority,
        /// <summary>
        /// The web pages' preview loads: the default preview before the one of the needed size.
        /// </summary>
        Priority2 = NormalPriority,
        Priority4 = LowPriority,
    }
}
