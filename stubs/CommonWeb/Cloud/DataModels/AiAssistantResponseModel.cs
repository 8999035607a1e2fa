// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.
using System.Collections.Generic;

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The AI assistant's answer: its text, whether the call succeeded or the service answered with
    /// an error, the tools it recommends and the presets it made (one, or a list).
    /// </summary>
    public class AiAssistantResponseModel
    {
        public bool Success { get; set; }

        public bool IsError { get; set; }

        public string Message { get; set; }

        public string ImageGuid { get; set; }

        public List<ToolRecommendation> ToolRecommendation { get; set; }

        public AiAssistantPresetModel Preset { get; set; }
    }

    /// <summary>
    /// The presets of an answer: a list, or a single preset.
    /// </summary>
    public class AiAssistantPresetModel
    {
        public bool IsList { get; set; }

        public List<Dictionary<string, object>> PresetList { get; set; }

        public Dictionary<string, object> SinglePreset { get; set; }
    }

    /// <summary>
    /// A tool the assistant recommends: the filter's name, the action and the reason given.
    /// </summary>
    public class ToolRecommendation
    {
        public string FilterName { get; set; }

        public string Action { get; set; }

        public string Header { get; set; }

        public string Reason { get; set; }
    }
}
