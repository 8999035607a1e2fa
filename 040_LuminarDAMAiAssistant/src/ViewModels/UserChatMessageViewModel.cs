/*
 * Chat entry for text the user typed; Owner always reports User.
 */
using Luminar.DAM.AiAssistant.Enums;

namespace Luminar.DAM.AiAssistant.ViewModels;

public class UserChatMessageViewModel : BaseChatMessageViewModel
{
    public override ChatMessageOwnerEnum Owner => ChatMessageOwnerEnum.User;
}
