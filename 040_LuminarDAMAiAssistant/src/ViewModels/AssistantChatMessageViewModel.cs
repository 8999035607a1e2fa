/*
 * Assistant-side chat entry whose load and unload commands fetch and then drop the preset previews
 * of its answer, if it has one.
 */
using Luminar.DAM.AiAssistant.Enums;
using Prism.Commands;

namespace Luminar.DAM.AiAssistant.ViewModels;

public class AssistantChatMessageViewModel : BaseChatMessageViewModel
{
    public override ChatMessageOwnerEnum Owner => ChatMessageOwnerEnum.Assistant;
    public DelegateCommand OnLoadedCommand { get; }
    
    public DelegateCommand OnUnloadedCommand { get; }
    
    public AssistantChatMessageViewModel()
    {
        OnLoadedCommand = new DelegateCommand(OnLoaded);
        OnUnloadedCommand = new DelegateCommand(OnUnloaded);
    }

    private void OnLoaded()
    {
        AssistantMessage?.LoadPresetsPreviews();
    }

    private void OnUnloaded()
    {
        AssistantMessage?.ClearPresetsPreview();
    }
}
