/*
 * Creates template models: a regular template with an image, and an AI assistant template without
 * one. Inside this assembly only, it also creates a temporary template.
 * AdjustPresetToInternalReference takes the initial and adjusted preset file paths plus an image
 * id, and reports success.
 */
using System.IO.Abstractions;
using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Factories
{
    public interface INewTemplateModelFactory
    {
        INewTemplateModel CreateTemplate(string name, string uuid, LazyImageControl image, IDirectoryInfo directoryInfo, int order);

        INewTemplateModel CreateAiAssistantTemplate(string name, string uuid, IDirectoryInfo directoryInfo, int order);

        bool AdjustPresetToInternalReference(string initialPresetFile, string adjustedPresetFile, string imageId);

        internal INewTemplateModel CreateTemporaryTemplate();
    }
}
