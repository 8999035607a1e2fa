namespace Luminar.DAM.AiAssistant.Enums;

/// <summary>
/// Who wrote a chat message: the user or the assistant.
/// </summary>
public enum ChatMessageOwnerEnum
{
    User,
    Assistant
}
