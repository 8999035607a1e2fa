// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.
using System.Collections.Generic;

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// A question to the AI assistant: the picture's preview (base 64), the prompt, the picture's
    /// raw white balance and its saved edits.
    /// </summary>
    public class AiAssistantRequestDataModel
    {
        public string Data { get; set; }

        public string Prompt { get; set; }

        public string ImageGuid { get; set; }

        public int Temperature { get; set; }

        public int Tint { get; set; }

        public bool Raw { get; set; }

        public Dictionary<string, object> Preset { get; set; }
    }
}
