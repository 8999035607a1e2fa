namespace Common.LinearGradient.Models
{
    /// <summary>
    /// The linear gradient mask tool, one for the whole run (the injection model registers it as a
    /// single instance; no caller uses a member yet).
    /// </summary>
    public class LinearGradientModel
    {
    }
}
