namespace Common.RadialGradient.Models
{
    /// <summary>
    /// The radial gradient mask tool's model; RadialGradientModel implements it.
    /// </summary>
    public interface IRadialModel
    {
    }
}
