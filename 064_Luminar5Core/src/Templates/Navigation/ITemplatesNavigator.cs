/*
 * Navigation contract: Navigate moves to a suggested item, NavigateAsync to a template model, and
 * Navigated reports the suggested item reached.
 */
using Common.Infrastructure.Enums;
using Luminar5.Core.Templates.Models;
using System;
using System.Threading.Tasks;

namespace Luminar5.Core.Templates.Navigation
{
    public interface ITemplatesNavigator
    {
        event Action<ISuggestedItem> Navigated;
        void Navigate(ISuggestedItem model);
        Task NavigateAsync(ITemplateModel templateModel);
    }
}
