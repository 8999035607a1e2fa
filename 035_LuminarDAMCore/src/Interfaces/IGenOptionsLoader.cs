using Common.ImageProcessing.OptionsLoader.Types;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The generative tools' options.
    /// </summary>
    public interface IGenOptionsLoader
    {
        GenOptions Options { get; }
    }
}
