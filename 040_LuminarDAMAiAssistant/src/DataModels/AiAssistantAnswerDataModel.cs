/*
 * Holds one assistant reply for a chat: its text, error and feedback flags, the image guid, preset
 * view models and tool recommendations. The two methods start preview loading or clearing over the
 * presets on a thread-pool task and return without waiting for it.
 */
using Luminar.DAM.AiAssistant.ViewModels.Templates;
using System.Collections.Generic;
using Common.Web.Cloud.DataModels;

namespace Luminar.DAM.AiAssistant.DataModels;

public class AiAssistantAnswerDataModel
{
    public string Message { get; set; }
    public bool IsError { get; set; }
    public bool HasFeedback { get; set; }
    public string ImageGuid { get; set; }

    public List<AssistantTemplateViewModel> Presets { get; set; } = [];
    public List<ToolRecommendationModel> ToolRecommendation { get; set; } = [];

    public void LoadPresetsPreviews()
    {
        _ = System.Threading.Tasks.Task.Run(() =>
        {
            foreach (var assistantTemplateViewModel in Presets)
            {
                // Presets that already have a preview are skipped, so a repeat call only loads the
                // missing ones.
                if (!assistantTemplateViewModel.IsPreviewExist)
                {
                    assistantTemplateViewModel.LoadPreviews();
                }
            }
        });
    }

    public void ClearPresetsPreview()
    {
        _ = System.Threading.Tasks.Task.Run(() =>
        {
            foreach (var assistantTemplateViewModel in Presets)
            {
                assistantTemplateViewModel.ClearImage();
            }
        });
    }
}
