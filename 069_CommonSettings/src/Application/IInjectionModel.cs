namespace Common.Settings.Application
{
    /// <summary>
    /// A part's registrations in the program's container, made by InitIOC.
    /// </summary>
    public interface IInjectionModel
    {
        void InitIOC();
    }
}
