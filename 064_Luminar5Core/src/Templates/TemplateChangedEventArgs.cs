/*
 * Carries the template chosen after a change and the one it replaced, either of which may be null,
 * as a read-only value.
 */
using JetBrains.Annotations;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates;

public readonly struct TemplateChangedEventArgs
{
    [CanBeNull]
    public INewTemplateModel NewTemplate { get; }
    
    [CanBeNull]
    public INewTemplateModel OldTemplate { get; }

    public TemplateChangedEventArgs(
        [CanBeNull] INewTemplateModel newTemplate,
        [CanBeNull] INewTemplateModel oldTemplate)
    {
        NewTemplate = newTemplate;
        OldTemplate = oldTemplate;
    }
}
