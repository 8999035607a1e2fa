using Common.ImageProcessing.OptionsLoader.Types;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Services;

/// <summary>
/// The generative tools' options. The generative models are not part of this build, so no model
/// gives its own options: the input side is a fixed default.
/// </summary>
public class GenOptionsLoader : IGenOptionsLoader
{
    private const int DefaultInputSize = 512;

    public GenOptions Options { get; } = new GenOptions { InputSize = DefaultInputSize };
}
