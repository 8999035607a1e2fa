namespace Common.ImageProcessing.Base;

/// <summary>
/// Engine start-up; BaseMiplInit carries the process wide MLFrameworkChanged event.
/// </summary>
public interface IMiplInit
{
}
