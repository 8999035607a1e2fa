namespace Common.HorizonControl.Models
{
    /// <summary>
    /// The horizon mask tool, one for the whole run (the injection model registers it as a single
    /// instance; no caller uses a member yet).
    /// </summary>
    public class HorizonModel
    {
    }
}
