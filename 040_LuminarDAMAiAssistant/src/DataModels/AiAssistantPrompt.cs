/*
 * Pairs a prompt key with its text from the localizer's Translate extension.
 */
using Common.Localizer.Helpers;

namespace Luminar.DAM.AiAssistant.DataModels;

public class AiAssistantPrompt
{
    public string Name { get; set; }

    public string Text { get; set; }

    public AiAssistantPrompt(string name)
    {
        Name = name;
        Text = name.Translate();
    }
}
