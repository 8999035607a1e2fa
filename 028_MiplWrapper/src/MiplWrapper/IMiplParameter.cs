namespace MiplWrapper
{
    /// <summary>
    /// One named value of an effect, with the value it resets to.
    /// </summary>
    public interface IMiplParameter
    {
        string GetName();

        float GetValue();

        float GetDefaultValue();
    }
}
