/*
 * Exposes the selected template, an event raised when it changes, and calls to start or stop
 * updating it.
 */
using System;
using Common.Infrastructure;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates
{
    public interface ISelectedTemplateGetter
    {
        event Action<TemplateChangedEventArgs> SelectedTemplateChanged; 
        INewTemplateModel GetSelectedTemplate();
        void StopUpdateTemplate();
        void StartUpdateTemplate();
    }
}
