/*
 * Two categories with implicit values: MLFramework is 0 and Platform is 1.
 */
namespace Common.ImageProcessing.Primitives;

public enum FrameworkCategory
{
    MLFramework,
    Platform
}
