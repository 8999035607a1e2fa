/*
 * Base chat entry with factory methods that build the user or the assistant subtype. Each subtype
 * overrides Owner's getter with a fixed value, so the setter only affects plain base instances.
 */
using Luminar.DAM.AiAssistant.DataModels;
using Luminar.DAM.AiAssistant.Enums;


namespace Luminar.DAM.AiAssistant.ViewModels;

public class BaseChatMessageViewModel
{
    public virtual ChatMessageOwnerEnum Owner { get; set; }
    public string? UserMessage { get; set; }
    public AiAssistantAnswerDataModel? AssistantMessage { get; set; }
    
    public static UserChatMessageViewModel CreateUser(string message)
        => new() { UserMessage = message };

    public static AssistantChatMessageViewModel CreateAssistant(AiAssistantAnswerDataModel model)
        => new() { AssistantMessage = model };
}
