namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Start is 0 and is the default value. The other names are those the filters use for the start
/// and the end of their long jobs.
/// </summary>
public enum ProcessingStatusEnum
{
    Start,
    Finish,
    Started = Start,
    Active = Start,
    Stoped = Finish,
    Completed = Finish,
    ProcessingStarted = Start,
    Processing = Start,
    Finished = Finish
}
