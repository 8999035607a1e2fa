namespace Common.Infrastructure.Interfaces.Filters
{
    /// <summary>
    /// Told by a filter that the user changed one of its effect parameters or its mask.
    /// </summary>
    public interface IUserAction
    {
        void EffectParameterChanged(string paramName);

        void MaskChanged();
    }
}
