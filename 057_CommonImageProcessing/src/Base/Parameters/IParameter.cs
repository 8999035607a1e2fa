/*
 * One named float parameter with its default value and optional extra data.
 */
namespace Common.ImageProcessing.Base.Parameters;

public interface IParameter
{
    string GetName();

    float GetValue();

    object? GetOptionalData();

    float GetDefaultValue();
}
