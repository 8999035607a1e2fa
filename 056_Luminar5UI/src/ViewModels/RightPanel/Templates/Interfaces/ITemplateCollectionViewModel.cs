/*
 * Exposes the collection model behind a display group; implementers are also IDisposable.
 */
using System;
using Luminar5.Core.Templates.Models;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces
{
    /// <summary>
    /// Display group logic only.
    /// </summary>
    public interface ITemplateCollectionViewModel : IDisposable
    {
        INewTemplateCollectionModel TemplateCollectionModel { get; }
    }
}
