/*
 * Keeps in-memory chat transcripts keyed by image guid, holding user and assistant message view
 * models in the order they were added. The dictionary handles concurrent access to keys, and each
 * list is locked on itself while messages are added or removed. The whole store is cleared when
 * the catalog starts changing and when the WPF application exits, and that clearing also deletes
 * the folder where assistant presets are written. Clearing a single image instead walks that
 * image's assistant messages and deletes their preset models one by one.
 */
using System.Collections.Concurrent;
using System.Windows;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.AiAssistant.DataModels;
using Luminar.DAM.AiAssistant.ViewModels;
using Luminar.DAM.Core.Containers;
using Unity;

namespace Luminar.DAM.AiAssistant.Storages;

public class ChatHistoryStorage
{
    /// <summary>
    /// Each list is created by GetOrAdd on the first message for its guid and is also the lock
    /// object for its own changes.
    /// </summary>
    private readonly ConcurrentDictionary<string, List<BaseChatMessageViewModel>> _messagesHistory = new();
    private string _pathToAssistantPresets;

    [InjectionConstructor]
    public ChatHistoryStorage(MainContainer mainContainer,IPathsProvider pathsProvider)
    {
        mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
        _pathToAssistantPresets = pathsProvider.GetAIAssistantTemplatesFolderPath();
        // Application.Current is dereferenced here, so this storage must be constructed while a
        // WPF Application exists.
        Application.Current.Exit += ApplicationClose;
    }

    private void ApplicationClose(object sender, ExitEventArgs e)
    {
        ClearAllChatHistories();
    }

    private void OnCatalogChangingStarted()
    {
        ClearAllChatHistories();
    }

    public AssistantChatMessageViewModel AddMessageToHistory(string imageGuid, AiAssistantAnswerDataModel message)
    {
        var chatMessageViewModel = BaseChatMessageViewModel.CreateAssistant(message);
        var messages = _messagesHistory.GetOrAdd(imageGuid, _ => new List<BaseChatMessageViewModel>());
        // List is not thread-safe, and two concurrent adds for one guid get the same list instance
        // from GetOrAdd, so the lock serialises them.
        lock (messages)
            messages.Add(chatMessageViewModel);
        return chatMessageViewModel;
    }

    public UserChatMessageViewModel AddMessageToHistory(string imageGuid, string message)
    {
        var chatMessageViewModel = BaseChatMessageViewModel.CreateUser(message);
        var messages = _messagesHistory.GetOrAdd(imageGuid, _ => new List<BaseChatMessageViewModel>());
        lock (messages)
            messages.Add(chatMessageViewModel);
        return chatMessageViewModel;
    }

    public bool TryRemoveMessagesFromHistory(string imageGuid,Predicate<BaseChatMessageViewModel> predicate)
    {
        bool result = false;
        try
        {
            // Returns true whenever an entry exists for the guid, even if the predicate matched
            // nothing. Returns false when there is no entry, or when removal threw, in which case
            // the error is only logged.
            if (_messagesHistory.TryGetValue(imageGuid, out var messages))
            {
                lock (messages)
                {
                    messages.RemoveAll(predicate);
                    result = true;
                }
            }
        }
        catch (Exception e)
        {
            Log.Error("Error while remove message from history: " +  e.Message);
        }

        return result;
    }
    
    public void ClearChatHistoryByGuid(string imageGuid)
    {
        // Removing the entry first means the next message for this guid starts a new history. Each
        // assistant message then releases its previews and deletes its preset models.
        if (_messagesHistory.TryRemove(imageGuid, out var messages))
        {
            foreach (var assistantMessage in messages.OfType<AssistantChatMessageViewModel>())
            {
                assistantMessage?.AssistantMessage?.ClearPresetsPreview();
                var templates = assistantMessage?.AssistantMessage?.Presets;
                foreach (var template in templates ?? Enumerable.Empty<ViewModels.Templates.AssistantTemplateViewModel>())
                {
                    template.Model.TryDelete();
                }
            }
        }
    }

    public void ClearAllChatHistories()
    {
        // The presets folder is deleted before the dictionary is emptied, and the messages
        // themselves are not visited here.
        ClearAssistantPresetsFolder();
        _messagesHistory.Clear();
    }

    public List<BaseChatMessageViewModel> GetChatHistoryMessagesByGuid(string imageGuid)
    {
        // A missing guid yields a new empty list that is not stored, so adding to it records
        // nothing. A present guid returns the live stored list.
        return _messagesHistory.GetValueOrDefault(imageGuid, new List<BaseChatMessageViewModel>());
    }

    private void ClearAssistantPresetsFolder()
    {
        DirectoryOperationsHelper.SafeDeleteDirectory(_pathToAssistantPresets);
    }
}
