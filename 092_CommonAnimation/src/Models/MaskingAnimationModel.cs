namespace Common.Animation.Models
{
    /// <summary>
    /// The animation of the mask tools, one for the whole run (the injection model registers it as
    /// a single instance; no caller uses a member yet).
    /// </summary>
    public class MaskingAnimationModel
    {
    }
}
