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
    }
}
