namespace Common.ImageProcessing.OptionsLoader.Types
{
    /// <summary>
    /// The generative tools' options: the side of the square the model takes as its input.
    /// </summary>
    public class GenOptions
    {
        public int InputSize { get; set; }
    }
}
