using Common.Infrastructure.Enums;

namespace Common.Web.DataModels.EvderiaAccount
{
    /// <summary>
    /// A generative request: the image part, its mask and the prompt, for the tool that asks.
    /// </summary>
    public class GenApiRequest
    {
        public byte[] Image { get; set; }

        public byte[] Mask { get; set; }

        public string Promt { get; set; }

        public FilterType FilterType { get; set; }
    }
}
